/*
 * Pairs a ProveedorEntry with its SourceRow number, as an immutable record with value equality.
 */
using ValmeDex.Modules.JsonProcessor.Models.Catalogo;

namespace ValmeDex.Modules.JsonProcessor.Services.Excel;

public sealed record ProveedorExcelEntry(
    ProveedorEntry Entry,
    int SourceRow
);
