using ClosedXML.Excel;

namespace ValmeDex.Modules.JsonProcessor.Services.Excel;

/// <summary>
/// Importa el archivo plantilla-cliente-ventas-fcf.xlsx y devuelve un ClienteExcelResult.
///
/// Estructura del Excel (ver Doc_Opreracionales/plantilla-cliente-ventas-fcf.xlsx):
///   Fila 1 (encabezado) — ignorada
///   Fila 2 (datos)      — la única fila procesada
///     Col A: Nombre de empresa        (o razón social)
///     Col B: NRC de cuenta contable   (opcional)
///     Col C: NIT de empresa           (requerido)
///     Col D: TipoOperacion FCF        (código 2 dígitos, 01-30)
///     Col E: TipoIngreso FCF          (código 2 dígitos, 01-08)
/// </summary>
public class ExcelClienteImporter
{
    // ── Columnas del archivo Excel (base 1) ───────────────────────────────────
    private const int ColNombre        = 1; // A
    private const int ColNrc           = 2; // B
    private const int ColNit           = 3; // C
    private const int ColTipoOperacion = 4; // D
    private const int ColTipoIngreso   = 5; // E

    /// <summary>Lee el archivo Excel y retorna el resultado.</summary>
    public Task<ClienteExcelResult> ImportAsync(string filePath)
        => Task.Run(() => Import(filePath));

    // ── Implementación síncrona ───────────────────────────────────────────────

    private static ClienteExcelResult Import(string filePath)
    {
        var errors = new List<string>();

        // Only the first worksheet is read; a missing file or unreadable workbook throws here
        // rather than being added to errors.
        using var wb = new XLWorkbook(filePath);
        var ws = wb.Worksheets.First();

        // Fila 2 (índice base-1) — única fila de datos
        var dataRow = ws.Row(2);
        // Row 2 is the only data row; any rows after it are ignored.
        if (dataRow.IsEmpty())
        {
            errors.Add("El archivo no contiene datos (fila 2 vacía).");
            return new ClienteExcelResult { Errors = errors };
        }

        var nombre = dataRow.Cell(ColNombre).GetString().Trim();
        var nrc    = dataRow.Cell(ColNrc).GetString().Trim();
        var nit    = dataRow.Cell(ColNit).GetString().Trim();

        if (string.IsNullOrEmpty(nombre)) errors.Add("Fila 2: El nombre de empresa es requerido.");
        if (string.IsNullOrEmpty(nit))    errors.Add("Fila 2: El NIT de empresa es requerido.");

        // Name and NIT failures return early, so the type codes are not parsed and both report 0.
        if (errors.Count > 0)
            return new ClienteExcelResult { Errors = errors };

        return new ClienteExcelResult
        {
            EmpresaNit      = nit,
            EmpresaNombre   = nombre,
            EmpresaNrc      = string.IsNullOrEmpty(nrc) ? null : nrc,
            TipoOperacionFcf = ExcelParseHelper.LeadingInt(dataRow.Cell(ColTipoOperacion), 2, "TipoOperacion", errors),
            TipoIngresoFcf   = ExcelParseHelper.LeadingInt(dataRow.Cell(ColTipoIngreso), 2, "TipoIngreso", errors),
            Errors           = errors
        };
    }
}

internal static class ExcelParseHelper
{
    /// <summary>Parsea "2-Con IVA" → 2; "" → 0; error si no hay número inicial.</summary>
    internal static int LeadingInt(IXLCell cell, int rowNum, string colName, List<string> errors)
    {
        // Blank returns 0 without error; otherwise the text before the first space or hyphen must
        // be an integer, so "2-Con IVA" and "2 Con IVA" both give 2.
        var raw = cell.GetString().Trim();
        if (string.IsNullOrEmpty(raw)) return 0;
        var part = raw.Split([' ', '-'], 2)[0];
        if (int.TryParse(part, out var n)) return n;
        errors.Add($"Fila {rowNum}: '{colName}' no tiene un código numérico reconocible (valor: '{raw}').");
        return 0;
    }
}
