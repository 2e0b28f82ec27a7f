/*
 * Issuer section of a DTE. Nombre defaults to an empty string, while the other fields are nullable
 * and stay null when absent from the JSON.
 */
using System.Text.Json.Serialization;

namespace ValmeDex.Modules.JsonProcessor.Models.Dte;

public class Emisor
{
    [JsonPropertyName("nit")]
    public string? Nit { get; set; }

    [JsonPropertyName("nrc")]
    public string? Nrc { get; set; }

    [JsonPropertyName("nombre")]
    public string Nombre { get; set; } = string.Empty;

    [JsonPropertyName("nombreComercial")]
    public string? NombreComercial { get; set; }

    [JsonPropertyName("codActividad")]
    public string? CodActividad { get; set; }

    [JsonPropertyName("descActividad")]
    public string? DescActividad { get; set; }
}
