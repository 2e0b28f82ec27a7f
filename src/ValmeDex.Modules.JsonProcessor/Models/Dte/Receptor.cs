/*
 * Recipient section of a DTE, optional on DteDocument. Identity may come as a NIT or as a document
 * type and number, all nullable, while Nombre defaults to empty.
 */
using System.Text.Json.Serialization;

namespace ValmeDex.Modules.JsonProcessor.Models.Dte;

public class Receptor
{
    [JsonPropertyName("nit")]
    public string? Nit { get; set; }

    [JsonPropertyName("tipoDocumento")]
    public string? TipoDocumento { get; set; }

    [JsonPropertyName("numDocumento")]
    public string? NumDocumento { get; set; }

    [JsonPropertyName("nrc")]
    public string? Nrc { get; set; }

    [JsonPropertyName("nombre")]
    public string Nombre { get; set; } = string.Empty;

    [JsonPropertyName("codPais")]
    public string? CodPais { get; set; }
}
