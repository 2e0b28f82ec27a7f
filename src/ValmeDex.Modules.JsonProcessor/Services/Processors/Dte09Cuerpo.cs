using System.Text.Json.Serialization;

namespace ValmeDex.Modules.JsonProcessor.Services.Processors;

/// <summary>
/// Modelo intermediario para parseo del cuerpoDocumento de DTE tipo 09.
/// </summary>
internal class Dte09Cuerpo
{
    /// <summary>
    /// Property names match the camelCase JSON keys of the type 09 document body.
    /// </summary>
    [JsonPropertyName("montoSujetoPercepcion")]
    public decimal MontoSujetoPercepcion { get; set; }

    [JsonPropertyName("ivaPercibido")]
    public decimal IvaPercibido { get; set; }
}
