namespace ValmeDex.Modules.JsonProcessor.Models.Catalogo;

/// <summary>
/// One supplier of the catalogue. The four codes are those of the purchases annex (0 = unset).
/// </summary>
public class ProveedorEntry
{
    public string? Nit { get; init; }
    public string? Nrc { get; init; }
    public string Nombre { get; init; } = string.Empty;
    public int TipoOperacion { get; init; }
    public int Clasificacion { get; init; }
    public int Sector { get; init; }
    public int TipoCostoGasto { get; init; }
    public string? Dui { get; init; }
    public bool EsSujetoExcluido { get; init; }
    public bool EsCombustibleExento { get; init; }
}
