/*
 * Immutable record that pairs a Cantidad count with its Rol, Carpeta, TipoDte and Descripcion
 * labels.
 */
using System.Text.Json.Serialization;

namespace ValmeDex.Modules.JsonProcessor.Models;

/// <summary>
/// The attributes fix the System.Text.Json key names, so Cantidad is written as "cantidad".
/// </summary>
public sealed record CategoriaConteo(
    [property: JsonPropertyName("rol")] string Rol,
    [property: JsonPropertyName("carpeta")] string Carpeta,
    [property: JsonPropertyName("tipoDte")] string TipoDte,
    [property: JsonPropertyName("descripcion")] string Descripcion,
    [property: JsonPropertyName("cantidad")] int Cantidad
);
