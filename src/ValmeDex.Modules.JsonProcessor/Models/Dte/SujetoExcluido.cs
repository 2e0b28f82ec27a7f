using System.Text.Json.Serialization;

namespace ValmeDex.Modules.JsonProcessor.Models.Dte;

/// <summary>
/// The seller of a DTE 14: a person or company without NRC, identified by NIT (tipoDocumento 36)
/// or DUI (13).
/// </summary>
public class SujetoExcluido
{
    [JsonPropertyName("tipoDocumento")]
    public string? TipoDocumento { get; set; }

    [JsonPropertyName("numDocumento")]
    public string? NumDocumento { get; set; }

    [JsonPropertyName("nombre")]
    public string Nombre { get; set; } = string.Empty;
}
