/*
 * Reads a supplier catalog from an Excel workbook, given as a path or as bytes. Both ImportAsync
 * overloads open the workbook on a thread-pool task and pass it to Import. Import maps row-7
 * headers to field names, then walks the data rows and validates the identity fields. Invalid rows
 * become row-numbered messages and are skipped while the other rows are still imported, so a
 * result may hold both entries and errors.
 */
using ClosedXML.Excel;
using ValmeDex.Modules.JsonProcessor.Models.Catalogo;

namespace ValmeDex.Modules.JsonProcessor.Services.Excel;

public class ExcelProveedorImporter
{
    // Plantilla: fila 7 = encabezados, datos desde fila 8
    private const int HeaderRow   = 7;
    private const int DataStartRow = 8;

    /// <summary>
    /// The workbook is disposed when the task finishes, after Import has built plain entry objects
    /// from its cells.
    /// </summary>
    public Task<ProveedorExcelResult> ImportAsync(string filePath)
        => Task.Run(() =>
        {
            using var wb = new XLWorkbook(filePath);
            return Import(wb);
        });

    public Task<ProveedorExcelResult> ImportAsync(byte[] excelBytes)
        => Task.Run(() =>
        {
            using var ms = new MemoryStream(excelBytes);
            using var wb = new XLWorkbook(ms);
            return Import(wb);
        });

    private static ProveedorExcelResult Import(XLWorkbook wb)
    {
        var entries = new List<ProveedorExcelEntry>();
        var errors  = new List<string>();

        // Prefers a sheet named Proveedores in any letter case and falls back to the first sheet.
        var ws = wb.Worksheets.FirstOrDefault(s => s.Name.Equals("Proveedores", StringComparison.OrdinalIgnoreCase))
               ?? wb.Worksheets.First();

        var colMap = BuildColumnMap(ws);

        // Without a Nombre column no row can be accepted, so the import stops with a single error
        // and no entries.
        if (!colMap.ContainsKey("Nombre"))
        {
            errors.Add("No se encontraron encabezados válidos en la fila 7. Verifica que el archivo sea la plantilla correcta.");
            return new ProveedorExcelResult { Errors = errors };
        }

        // When the sheet has no used cells, the loop still visits row 8 once, and the empty-row
        // check skips it.
        var lastRow = ws.LastRowUsed()?.RowNumber() ?? DataStartRow;

        for (int r = DataStartRow; r <= lastRow; r++)
        {
            if (ws.Row(r).IsEmpty()) continue;

            var nombre = GetCell(ws, r, colMap, "Nombre").Trim();
            // Rows with a blank name are skipped without any error message.
            if (string.IsNullOrEmpty(nombre)) continue;

            var nit = NullIfEmpty(GetCell(ws, r, colMap, "Nit"));
            var nrc = NullIfEmpty(GetCell(ws, r, colMap, "Nrc"));
            var dui = NullIfEmpty(GetCell(ws, r, colMap, "Dui"));

            bool excl  = ParseBool(GetCell(ws, r, colMap, "EsSujetoExcluido"));
            bool combu = ParseBool(GetCell(ws, r, colMap, "EsCombustibleExento"));

            // Excluded subjects need a NIT or DUI, and all others need a NIT or NRC. For example,
            // a non-excluded row with only a DUI is rejected.
            if (excl)
            {
                if (nit == null && dui == null)
                {
                    errors.Add($"Fila {r}: Para sujeto excluido se requiere NIT o DUI.");
                    continue;
                }
            }
            else
            {
                if (nit == null && nrc == null)
                {
                    errors.Add($"Fila {r}: Se requiere NIT o NRC.");
                    continue;
                }
            }

            var entry = new ProveedorEntry
            {
                Nit                = nit,
                Nrc                = nrc,
                Nombre             = nombre,
                TipoOperacion      = ParseLeadingInt(GetCell(ws, r, colMap, "TipoOperacion")),
                Clasificacion      = ParseLeadingInt(GetCell(ws, r, colMap, "Clasificacion")),
                Sector             = ParseLeadingInt(GetCell(ws, r, colMap, "Sector")),
                TipoCostoGasto     = ParseLeadingInt(GetCell(ws, r, colMap, "TipoCostoGasto")),
                Dui                = dui,
                EsSujetoExcluido   = excl,
                EsCombustibleExento = combu,
            };

            entries.Add(new ProveedorExcelEntry(entry, r));
        }

        return new ProveedorExcelResult { Entries = entries, Errors = errors };
    }

    private static Dictionary<string, int> BuildColumnMap(IXLWorksheet ws)
    {
        // When two headers resolve to the same field, the leftmost column wins and later ones are
        // ignored.
        var map      = new Dictionary<string, int>(StringComparer.Ordinal);
        var lastCol  = ws.LastColumnUsed()?.ColumnNumber() ?? 0;

        for (int c = 1; c <= lastCol; c++)
        {
            var raw   = ws.Cell(HeaderRow, c).GetString().Trim().ToUpperInvariant();
            var field = ResolveField(raw);
            if (field != null && !map.ContainsKey(field))
                map[field] = c;
        }
        return map;
    }

    // Soporta ambos formatos: con y sin asterisco (* = requerido)
    private static string? ResolveField(string header)
    {
        // Headers match by substring after trimming and upper-casing, and the first matching rule
        // wins. So "NIT*" maps to Nit, and "NOMBRE SUJETO EXCLUIDO" becomes Nombre, not
        // EsSujetoExcluido.
        if (string.IsNullOrEmpty(header)) return null;
        // NRC siempre antes que NIT
        if (header.Contains("NRC")         && !header.Contains("RECEPTOR")) return "Nrc";
        if (header.Contains("NIT"))                  return "Nit";
        if (header.Contains("DUI"))                  return "Dui";
        if (header.Contains("NOMBRE"))               return "Nombre";
        if (header.Contains("EXCLUIDO"))             return "EsSujetoExcluido";
        // The stems OPERACI and CLASIFICACI match headers with or without the accented Ó.
        if (header.Contains("OPERACI"))              return "TipoOperacion";
        if (header.Contains("CLASIFICACI"))          return "Clasificacion";
        if (header.Contains("SECTOR"))               return "Sector";
        if (header.Contains("COSTO") || header.Contains("GASTO"))
                                                     return "TipoCostoGasto";
        if (header.Contains("COMBUSTIBLE"))          return "EsCombustibleExento";
        return null;
    }

    private static string GetCell(IXLWorksheet ws, int row,
        Dictionary<string, int> cols, string field)
    {
        // A field with no mapped column reads as empty, so missing optional columns give null, 0
        // or false.
        if (!cols.TryGetValue(field, out var col)) return string.Empty;
        return ws.Cell(row, col).GetString();
    }

    // "01 - Clase 1" → 1   |   "1 - Grande" → 1   |   "?" → 0
    private static int ParseLeadingInt(string value)
    {
        // Only the text before the first space is parsed, so "1-Grande" without spaces yields 0.
        var t = value.Trim().Split(' ')[0];
        return int.TryParse(t, out var n) ? n : 0;
    }

    private static bool ParseBool(string value)
    {
        var t = value.Trim().ToUpperInvariant();
        // Any other text, including an empty cell or "NO", counts as false.
        return t is "SÍ" or "SI" or "1" or "TRUE" or "VERDADERO";
    }

    private static string? NullIfEmpty(string value)
    {
        var t = value.Trim();
        return string.IsNullOrEmpty(t) ? null : t;
    }
}
