/*
 * Holds the integer tipoItem field read from a DTE item's JSON.
 */
using System.Text.Json.Serialization;

namespace ValmeDex.Modules.JsonProcessor.Services.Processors;

internal class Dte14Item
{
    [JsonPropertyName("tipoItem")]
    public int TipoItem { get; set; }
}
