/*
 * Reads client rows from an Excel workbook on a worker thread and returns them with any errors. It
 * uses the sheet named Clientes in any case, or else the first sheet. Row 7 headers are matched by
 * keyword to field names and column numbers; without a Nombre column the import stops with one
 * error and no rows. Each later row up to the last used row becomes a ClienteRow, and missing
 * columns read as empty text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ClosedXML.Excel;
using ValmeDex.ProcesadorJson.App.Models;

namespace ValmeDex.ProcesadorJson.App.Services;

public class DesktopExcelClienteImporter
{
    /// <summary>
    /// Headers are read only from this row and data from the next, so a sheet whose layout is
    /// shifted yields no Nombre column.
    /// </summary>
    private const int HeaderRow = 7;
    private const int DataStartRow = 8;

    public Task<DesktopClienteImportResult> ImportAsync(string filePath)
        => Task.Run(() => Import(filePath));

    private static DesktopClienteImportResult Import(string filePath)
    {
        var errors = new List<string>();
        var rows = new List<ClienteRow>();

        using var workbook = new XLWorkbook(filePath);
        var ws = workbook.Worksheets.FirstOrDefault(
                     s => s.Name.Equals("Clientes", StringComparison.OrdinalIgnoreCase))
                 ?? workbook.Worksheets.First();

        var columnMap = BuildColumnMap(ws);

        if (!columnMap.ContainsKey("Nombre"))
        {
            errors.Add(
                "No se encontraron encabezados válidos en la fila 7. " +
                "Verifica que el archivo sea la plantilla correcta " +
                "(Plantilla-Importacion-Clientes-ValmeDex-v1.0.xlsx).");
            return new DesktopClienteImportResult([], errors);
        }

        var lastRow = ws.LastRowUsed()?.RowNumber() ?? DataStartRow;

        for (var row = DataStartRow; row <= lastRow; row++)
        {
            if (ws.Row(row).IsEmpty())
                continue;

            // A row with a blank name is dropped without adding anything to errors.
            var nombre = GetCell(ws, row, columnMap, "Nombre").Trim();
            if (string.IsNullOrEmpty(nombre))
                continue;

            var clienteRow = new ClienteRow
            {
                SourceRow    = row,
                Nombre       = nombre,
                Nrc          = NullIfEmpty(GetCell(ws, row, columnMap, "Nrc")),
                Nit          = null,
                TipoOperacion = ParseLeadingInt(GetCell(ws, row, columnMap, "TipoOperacion")),
                TipoIngreso   = ParseLeadingInt(GetCell(ws, row, columnMap, "TipoIngreso"))
            };

            rows.Add(clienteRow);
        }

        return new DesktopClienteImportResult(rows, errors);
    }

    private static Dictionary<string, int> BuildColumnMap(IXLWorksheet ws)
    {
        var map = new Dictionary<string, int>(StringComparer.Ordinal);
        var lastCol = ws.LastColumnUsed()?.ColumnNumber() ?? 0;

        for (var col = 1; col <= lastCol; col++)
        {
            // Headers are trimmed and upper-cased so matching ignores case and padding; the first
            // column matching a field wins and later duplicates are ignored.
            var header = ws.Cell(HeaderRow, col).GetString().Trim().ToUpperInvariant();
            var field = ResolveField(header);
            if (field != null && !map.ContainsKey(field))
                map[field] = col;
        }

        return map;
    }

    private static string? ResolveField(string header)
    {
        if (string.IsNullOrEmpty(header))
            return null;

        // The checks run in this order, so a header holding several keywords takes the first
        // match: "NOMBRE NRC" maps to Nrc, and "Tipo de Operación" upper-cases to contain OPERACI
        // and maps to TipoOperacion.
        if (header.Contains("NRC"))         return "Nrc";
        if (header.Contains("NOMBRE"))      return "Nombre";
        if (header.Contains("OPERACI"))     return "TipoOperacion";
        if (header.Contains("INGRESO"))     return "TipoIngreso";

        return null;
    }

    private static string GetCell(
        IXLWorksheet ws,
        int row,
        Dictionary<string, int> cols,
        string field)
    {
        if (!cols.TryGetValue(field, out var col))
            return string.Empty;
        return ws.Cell(row, col).GetString();
    }

    private static int ParseLeadingInt(string value)
    {
        // Takes the text before the first space: "1 - Gravada" gives 1, while "Gravada" or an
        // empty cell gives 0, since Split on empty text still yields one empty token.
        var tokens = value.Trim().Split(' ');
        return int.TryParse(tokens[0], out var n) ? n : 0;
    }

    private static string? NullIfEmpty(string value)
    {
        var t = value.Trim();
        return string.IsNullOrEmpty(t) ? null : t;
    }
}
