/*
 * Deserialization target for a DTE JSON document, exposing its main sections and any unmapped
 * properties, plus a lookup that finds the receipt seal wherever it was stored.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ValmeDex.Modules.JsonProcessor.Models.Dte;

public class DteDocument
{
    /// <summary>
    /// Sections initialized with null! stay null after deserialization when the JSON lacks them,
    /// despite their non-nullable type.
    /// </summary>
    [JsonPropertyName("identificacion")]
    public Identificacion Identificacion { get; set; } = null!;

    [JsonPropertyName("emisor")]
    public Emisor Emisor { get; set; } = null!;

    [JsonPropertyName("receptor")]
    public Receptor? Receptor { get; set; }

    [JsonPropertyName("sujetoExcluido")]
    public SujetoExcluido? SujetoExcluido { get; set; }

    [JsonPropertyName("resumen")]
    public Resumen Resumen { get; set; } = null!;

    [JsonPropertyName("selloRecibido")]
    public string? SelloRecibido { get; set; }

    [JsonPropertyName("respuestaHacienda")]
    public RespuestaHacienda? RespuestaHacienda { get; set; }

    /// <summary>
    /// Collects every top-level property not mapped above; GetSello searches these last.
    /// </summary>
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? ExtensionData { get; set; }

    /// <summary>
    /// Search order is top-level selloRecibido, then respuestaHacienda.selloRecibido, then unmapped
    /// properties. The first non-empty string wins, and an empty string means no seal was found.
    /// </summary>
    public string GetSello()
    {
        if (!string.IsNullOrEmpty(SelloRecibido))
            return SelloRecibido;

        if (!string.IsNullOrEmpty(RespuestaHacienda?.SelloRecibido))
            return RespuestaHacienda.SelloRecibido;

        if (ExtensionData != null)
        {
            foreach (var kv in ExtensionData)
            {
                // Keys match by case-insensitive substring, so a string under "SelloRecepcion" is
                // accepted. Otherwise the value is searched recursively.
                if (kv.Key.Contains("sello", StringComparison.OrdinalIgnoreCase) &&
                    kv.Value.ValueKind == JsonValueKind.String)
                {
                    var val = kv.Value.GetString();
                    if (!string.IsNullOrEmpty(val))
                        return val;
                }

                var nested = FindSelloInElement(kv.Value);
                if (!string.IsNullOrEmpty(nested))
                    return nested;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Searches depth-first through object properties only. Arrays and scalars return null, so a
    /// seal inside an array element is never found.
    /// </summary>
    private static string? FindSelloInElement(JsonElement element)
    {
        if (element.ValueKind != JsonValueKind.Object) return null;

        foreach (var prop in element.EnumerateObject())
        {
            if (prop.Name.Contains("sello", StringComparison.OrdinalIgnoreCase) &&
                prop.Value.ValueKind == JsonValueKind.String)
            {
                var val = prop.Value.GetString();
                if (!string.IsNullOrEmpty(val))
                    return val;
            }

            var nested = FindSelloInElement(prop.Value);
            if (!string.IsNullOrEmpty(nested))
                return nested;
        }

        return null;
    }
}
