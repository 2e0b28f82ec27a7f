namespace ValmeDex.Modules.JsonProcessor.Models.Catalogo;

/// <summary>
/// One client of the sales catalogue.
/// </summary>
public class ClienteEntry
{
    public string? Nit { get; init; }
    public string? Nrc { get; init; }
    public string Nombre { get; init; } = string.Empty;
    public int TipoOperacion { get; init; }
    public int TipoIngreso { get; init; }
}
