/*
 * Serializable summary of one categorization run under fixed camelCase JSON names. It holds the
 * company identifiers, the number of documents seen and skipped, and per-category counts for
 * processed and unprocessed documents.
 */
using System.Text.Json.Serialization;

namespace ValmeDex.Modules.JsonProcessor.Models;

public sealed class CategorizacionHistorial
{
    /// <summary>
    /// Defaults to the UTC time at which the object is constructed, so leaving it unset records
    /// creation time rather than any document date.
    /// </summary>
    [JsonPropertyName("fechaProcesamiento")]
    public DateTime          FechaProcesamiento { get; init; } = DateTime.UtcNow;

    [JsonPropertyName("empresaNit")]
    public string            EmpresaNit    { get; init; } = string.Empty;

    [JsonPropertyName("empresaNombre")]
    public string            EmpresaNombre { get; init; } = string.Empty;

    [JsonPropertyName("empresaNrc")]
    public string            EmpresaNrc    { get; init; } = string.Empty;

    [JsonPropertyName("totalDocumentos")]
    public int               TotalDocumentos { get; init; }

    [JsonPropertyName("omitidos")]
    public int               Omitidos        { get; init; }

    [JsonPropertyName("categorias")]
    public IReadOnlyList<CategoriaConteo>    Categorias      { get; init; } = Array.Empty<CategoriaConteo>();

    [JsonPropertyName("noProcessados")]
    public IReadOnlyList<CategoriaConteo>    NoProcessados   { get; init; } = Array.Empty<CategoriaConteo>();
}
