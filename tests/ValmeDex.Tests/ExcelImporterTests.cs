using ClosedXML.Excel;
using ValmeDex.Modules.JsonProcessor.Services.Excel;

namespace ValmeDex.Tests;

public class ExcelImporterTests
{
    /// <summary>Writes a workbook whose sheet holds the given rows from row 1, and returns its path.</summary>
    internal static string Workbook(string sheet, params object?[][] rows)
    {
        // Each workbook gets a unique file name. The file is left in the temp folder.
        var path = Path.Combine(Path.GetTempPath(), $"valmedex-{Guid.NewGuid():N}.xlsx");
        using var wb = new XLWorkbook();
        var ws = wb.AddWorksheet(sheet);
        for (int r = 0; r < rows.Length; r++)
            for (int c = 0; c < rows[r].Length; c++)
                ws.Cell(r + 1, c + 1).Value = rows[r][c]?.ToString();
        wb.SaveAs(path);
        return path;
    }

    /// <summary>
    /// Column order of the supplier template. The asterisks are part of the header text.
    /// </summary>
    internal static readonly object?[] ProveedorHeaders =
        ["Nombre *", "NIT", "NRC *", "DUI", "¿Sujeto excluido?", "Tipo de operación", "Clasificación", "Sector", "Tipo costo/gasto", "Combustible exento"];

    /// <summary>The supplier template: headers on row 7, data from row 8.</summary>
    internal static string ProveedoresWorkbook(params object?[][] dataRows) =>
        Workbook("Proveedores", [[], [], [], [], [], [], ProveedorHeaders, .. dataRows]);

    [Fact]
    public async Task Proveedores_ImportGoodRowsAndReportThoseWithoutId()
    {
        var path = ProveedoresWorkbook(
            ["Proveedor Uno", "0614-1", null, null, "No", "1 - Gravada", "2 - Gasto", "3 - Agropecuaria", "4 - Gasto Financiero", "Sí"],
            ["Sin Id", null, null, null, "No", "1", "1", "1", "1", null],
            ["Juan Pérez", null, null, "01234567-8", "SI", "3", "1", "4", "2", null]);

        var result = await new ExcelProveedorImporter().ImportAsync(path);

        // Row 9 is the second data row. It has neither NIT nor NRC, so it is reported and skipped,
        // leaving rows 8 and 10.
        Assert.Equal(["Fila 9: Se requiere NIT o NRC."], result.Errors);
        Assert.Equal([8, 10], result.Entries.Select(e => e.SourceRow));
        var uno = result.Entries[0].Entry;
        // Codes are read from the leading number of "1 - Gravada". "Sí" in the last column sets
        // the exempt fuel flag.
        Assert.Equal(("0614-1", 1, 2, 3, 4, true, false), (uno.Nit, uno.TipoOperacion, uno.Clasificacion, uno.Sector, uno.TipoCostoGasto, uno.EsCombustibleExento, uno.EsSujetoExcluido));
        // "SI", without the accent, is also read as yes.
        Assert.True(result.Entries[1].Entry.EsSujetoExcluido);
        Assert.Equal("01234567-8", result.Entries[1].Entry.Dui);
    }

    [Fact]
    public async Task Proveedores_WithoutANameHeaderImportNothing()
    {
        // Without a Nombre header no rows are read. This test uses the byte[] overload.
        var path = Workbook("Proveedores", [], [], [], [], [], [], ["NIT", "NRC"], ["0614-1", "1"]);

        var result = await new ExcelProveedorImporter().ImportAsync(await File.ReadAllBytesAsync(path));

        Assert.Empty(result.Entries);
        Assert.StartsWith("No se encontraron encabezados válidos en la fila 7", Assert.Single(result.Errors));
    }

    [Fact]
    public async Task Cliente_ReadsTheCodesBeforeASpaceOrAHyphen()
    {
        // The client sheet is read from row 2. An empty NRC gives null, and "2-Con IVA" and "3
        // Otro" give codes 2 and 3.
        var path = Workbook("Cliente", ["Nombre", "NRC", "NIT", "Operación", "Ingreso"],
            ["Empresa", "", "0614-9", "2-Con IVA", "3 Otro"]);

        var result = await new ExcelClienteImporter().ImportAsync(path);

        Assert.True(result.Success);
        Assert.Equal(("0614-9", "Empresa", null, 2, 3), (result.EmpresaNit, result.EmpresaNombre, result.EmpresaNrc, result.TipoOperacionFcf, result.TipoIngresoFcf));
    }

    [Fact]
    public async Task Cliente_ReportsAMissingNitAndAnUnreadableCode()
    {
        var sinNit = await new ExcelClienteImporter().ImportAsync(Workbook("Cliente", ["h"], ["Empresa", "", "", "1", "1"]));
        var sinCodigo = await new ExcelClienteImporter().ImportAsync(Workbook("Cliente", ["h"], ["Empresa", "", "0614-9", "Con IVA", ""]));

        Assert.Equal(["Fila 2: El NIT de empresa es requerido."], sinNit.Errors);
        Assert.False(sinCodigo.Success);
        // "Con IVA" has no leading number, so the import fails with one error.
        Assert.Contains("'TipoOperacion' no tiene un código numérico", Assert.Single(sinCodigo.Errors));
    }
}
