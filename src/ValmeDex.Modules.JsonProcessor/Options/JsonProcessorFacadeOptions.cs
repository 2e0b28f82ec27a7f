/*
 * Settings for a processing run: processing type, an output version defaulting to "1", and
 * optional company identification.
 */
using ValmeDex.Modules.JsonProcessor.Models;

namespace ValmeDex.Modules.JsonProcessor.Options;

public class JsonProcessorFacadeOptions
{
    public TipoProcesamiento TipoProcesamiento { get; set; }
    public string OutputVersion { get; set; } = "1";
    public string? EmpresaNit { get; set; }
    public string? EmpresaNombre { get; set; }
    public string? EmpresaNrc { get; set; }
}
