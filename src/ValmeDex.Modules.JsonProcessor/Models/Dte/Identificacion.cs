/*
 * Identification block of a DTE: type, generation code, control number, emission date and time,
 * environment, currency, and numeric operation, model and version fields.
 */
using System.Text.Json.Serialization;

namespace ValmeDex.Modules.JsonProcessor.Models.Dte;

public class Identificacion
{
    [JsonPropertyName("tipoDte")]
    public string TipoDte { get; set; } = string.Empty;

    [JsonPropertyName("codigoGeneracion")]
    public string CodigoGeneracion { get; set; } = string.Empty;

    [JsonPropertyName("numeroControl")]
    public string NumeroControl { get; set; } = string.Empty;

    /// <summary>
    /// Date and time stay as the raw JSON strings; nothing here parses or validates them.
    /// </summary>
    [JsonPropertyName("fecEmi")]
    public string FecEmi { get; set; } = string.Empty;

    [JsonPropertyName("horEmi")]
    public string HorEmi { get; set; } = string.Empty;

    [JsonPropertyName("ambiente")]
    public string Ambiente { get; set; } = string.Empty;

    /// <summary>
    /// Numeric fields become 0 when missing from the JSON.
    /// </summary>
    [JsonPropertyName("tipoOperacion")]
    public int TipoOperacion { get; set; }

    [JsonPropertyName("tipoModelo")]
    public int TipoModelo { get; set; }

    [JsonPropertyName("version")]
    public int Version { get; set; }

    [JsonPropertyName("tipoMoneda")]
    public string TipoMoneda { get; set; } = string.Empty;
}
