using System.Text.Json;
using ValmeDex.Modules.JsonProcessor.Models;
using ValmeDex.Modules.JsonProcessor.Models.Csv;
using ValmeDex.Modules.JsonProcessor.Models.Dte;

namespace ValmeDex.Modules.JsonProcessor.Contracts;

/// <summary>
/// Turns one DTE of its type into rows of the annex CSV files. The facade picks the processor
/// by TipoDte, OutputVersion and IsCompatible.
/// </summary>
public interface IDteProcessor
{
    string TipoDte { get; }
    string DteVersion { get; }
    string OutputVersion { get; }

    /// <summary>
    /// Purchase processors keep this default; the sales processors declare Venta.
    /// </summary>
    ProcessorMode Mode => ProcessorMode.Compra;

    bool IsCompatible(DteDocument documento, JsonElement rawDocument);

    IEnumerable<CsvContribucion> Procesar(DteDocument documento, JsonElement rawDocument, IProveedorCatalog proveedorCatalog);
}
