/*
 * Outcome of a supplier Excel import. HasErrors is true whenever any message was recorded, even if
 * entries were also produced.
 */
using ValmeDex.Modules.JsonProcessor.Models.Catalogo;

namespace ValmeDex.Modules.JsonProcessor.Services.Excel;

public sealed class ProveedorExcelResult
{
    public IReadOnlyList<ProveedorExcelEntry> Entries  { get; init; } = Array.Empty<ProveedorExcelEntry>();
    public IReadOnlyList<string>              Errors   { get; init; } = Array.Empty<string>();
    public bool                               HasErrors => Errors.Count > 0;
}
