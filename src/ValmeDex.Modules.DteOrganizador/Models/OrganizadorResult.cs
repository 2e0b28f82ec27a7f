namespace ValmeDex.Modules.DteOrganizador.Models;

/// <summary>
/// Outcome of one organiser run: the output ZIP, its counters and the errors met.
/// </summary>
public class OrganizadorResult
{
    public bool Success { get; set; }
    public byte[]? ZipContent { get; set; }
    public List<string> Errores { get; set; } = new();
    public OrganizadorResumen Resumen { get; set; } = new();
}

public class OrganizadorResumen
{
    public int TotalArchivos { get; set; }
    public int Organizados { get; set; }
    public int SinClasificar { get; set; }
    public List<string> EntidadesEncontradas { get; set; } = new();
}
