/*
 * Holds only the seal; GetSello checks it after the top-level field.
 */
using System.Text.Json.Serialization;

namespace ValmeDex.Modules.JsonProcessor.Models.Dte;

public class RespuestaHacienda
{
    [JsonPropertyName("selloRecibido")]
    public string? SelloRecibido { get; set; }
}
