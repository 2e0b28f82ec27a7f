/*
 * Supplies the DTE JSON that the facade tests put into ZIPs and the CSV rows they expect back.
 * Json builds every document from one template; Compras and Ventas list fixed file-name and
 * document pairs, and their expected output is in CsvCompras and CsvVentas. The tables show how
 * values come out: AAAA1111 for aaaa-1111, 06140101011011 for 0614-010101-101-1, and 90.00 where
 * the JSON has totalGravada 100 and descuGravada 10. Dates read 05/03/2026 in the purchase and CCF
 * sale annexes but 5/3/2026 in the FCF sales. Csvs splits each result file on CRLF so that rows
 * compare one by one.
 */
using System.Text.Json;

namespace ValmeDex.Tests;

/// <summary>DTE JSON documents written in the tests, with the fields the processors read.</summary>
internal static class TestDte
{
    /// <summary>
    /// Only the type and generation code are required, while the issue date is always 2026-03-05
    /// and the version 3. The seal and control number default to empty strings, and an omitted
    /// issuer becomes NIT 0614-999999-999-9, which the facade tests also set as the company NIT.
    /// </summary>
    public static string Json(string tipo, string codigo, object? emisor = null, object? resumen = null,
        object? receptor = null, object? sujetoExcluido = null, object? cuerpoDocumento = null,
        string sello = "", string numeroControl = "")
    {
        // Anonymous objects keep their property names as written, so the camelCase keys go into
        // the JSON unchanged. A null receptor or sujetoExcluido is written as JSON null, not left
        // out.
        var doc = new Dictionary<string, object?>
        {
            ["identificacion"] = new { tipoDte = tipo, codigoGeneracion = codigo, numeroControl, fecEmi = "2026-03-05", version = 3 },
            ["emisor"] = emisor ?? new { nit = "0614-999999-999-9", nombre = "Empresa" },
            ["receptor"] = receptor,
            ["sujetoExcluido"] = sujetoExcluido,
            ["resumen"] = resumen ?? new { },
            ["selloRecibido"] = sello,
        };
        // The body key is added only when given, so documents without a body have no such key at
        // all rather than holding null.
        if (cuerpoDocumento != null) doc["cuerpoDocumento"] = cuerpoDocumento;
        return JsonSerializer.Serialize(doc);
    }

    /// <summary>The purchases of the tests: 03 with perceived IVA, 03 of an unknown supplier, 07, 09 and 14.</summary>
    public static (string, string)[] Compras() =>
    [
        ("ccf.json", Json("03", "aaaa-1111", new { nit = "0614-010101-101-1", nrc = "1234-5", nombre = "Proveedor; Uno" },
            new { totalNoSuj = 1, totalExenta = 2, totalGravada = 100, descuGravada = 10, tributos = new[] { new { codigo = "20", valor = 11.70m } }, montoTotalOperacion = 104.70m, ivaPerci1 = 0.90m },
            sello: "SELLO-1")),
        ("ccf-desconocido.json", Json("03", "bbbb-2222", new { nrc = "999", nombre = "Desconocido" },
            new { totalGravada = 50, tributos = new[] { new { codigo = "20", valor = 6.50m } }, montoTotalOperacion = 56.50m })),
        ("retencion.json", Json("07", "cccc-3333", new { nit = "0614-2", nombre = "Agente" },
            new { totalSujetoRetencion = 200, totalIVAretenido = 2 }, sello: "S7")),
        ("liquidacion.json", Json("09", "dddd-4444", new { nit = "0614-3", nombre = "Liquidador" },
            cuerpoDocumento: new { montoSujetoPercepcion = 300, ivaPercibido = 6 }, sello: "S9")),
        ("fse.json", Json("14", "eeee-5555", resumen: new { totalCompra = 80, ivaRete1 = 0, reteRenta = 8 },
            sujetoExcluido: new { tipoDocumento = "13", numDocumento = "01234567-8", nombre = "Juan Pérez" }, sello: "S14")),
    ];

    /// <summary>The rows that <see cref="Compras"/> gives with suppliers 1234-5 and DUI 01234567-8 in the catalogue.</summary>
    public static readonly Dictionary<string, string[]> CsvCompras = new()
    {
        ["ANEXO DE COMPRAS.csv"] =
        [
            "05/03/2026;4;03;AAAA1111;12345;Proveedor Uno;3.00;0.00;0.00;90.00;0.00;0.00;0.00;11.70;104.70;;1;2;3;4;3",
            "05/03/2026;4;03;BBBB2222;999;Desconocido;0.00;0.00;0.00;50.00;0.00;0.00;0.00;6.50;56.50;;;;;;3",
        ],
        ["CASILLA 163.csv"] = ["06140101011011;05/03/2026;03;SELLO1;AAAA1111;90.00;0.90;;8"],
        ["CASILLA 162.csv"] = ["06142;05/03/2026;07;S7;CCCC3333;200.00;2.00;;7"],
        ["CASILLA 161.csv"] = ["06143;05/03/2026;S9;DDDD4444;300.00;6.00;;6"],
        ["ANEXO DE COMPRAS SUJETO EXCLUIDO.csv"] = ["2;012345678;Juan Pérez;05/03/2026;S14;EEEE5555;80.00;0.00;3;1;4;2;5"],
    };

    /// <summary>The sales of the tests: 03, 05 (client not in the catalogue), 01 and 11.</summary>
    public static (string, string)[] Ventas() =>
    [
        ("v03.json", Json("03", "ffff-6666", resumen: new { totalGravada = 100, tributos = new[] { new { codigo = "20", valor = 13 } }, ivaRete1 = 1, montoTotalOperacion = 113 },
            receptor: new { nit = "0614-111111-111-1", nrc = "77", nombre = "Cliente Uno" }, sello: "S3V", numeroControl: "DTE-03-0001")),
        ("v05.json", Json("05", "gggg-7777", resumen: new { totalExenta = 20, montoTotalOperacion = 20 },
            receptor: new { nit = "0614-222", nombre = "Cliente Dos" }, sello: "S5V", numeroControl: "DTE-05-0001")),
        ("v01.json", Json("01", "hhhh-8888", resumen: new { totalExenta = 5, totalNoSuj = 2, totalGravada = 10.5m },
            sello: "S1V", numeroControl: "DTE-01-0001")),
        ("v11.json", Json("11", "iiii-9999", resumen: new { montoTotalOperacion = 500 }, sello: "S11", numeroControl: "DTE-11-0001")),
    ];

    /// <summary>The rows of <see cref="Ventas"/> with client 0614-111111-111-1 (1, 3) and the company's types 2 and 5.</summary>
    public static readonly Dictionary<string, string[]> CsvVentas = new()
    {
        ["ANEXO DE VENTAS CCF.csv"] =
        [
            "05/03/2026;4;03;DTE030001;S3V;FFFF6666;;06141111111111;Cliente Uno;0.00;0.00;100.00;13.00;1.00;0.00;113.00;;1;3;1",
            "05/03/2026;4;05;DTE050001;S5V;GGGG7777;;0614222;Cliente Dos;0.00;20.00;0.00;0.00;0.00;0.00;20.00;;0;0;1",
        ],
        ["ANEXO DE VENTAS FCF.csv"] =
        [
            "5/3/2026;4;01;DTE010001;S1V;N/A;N/A;HHHH8888;HHHH8888;;5.00;0.00;2.00;10.50;0;0;0;0;0.00;17.50;02;05;2",
            "5/3/2026;4;11;DTE110001;S11;N/A;N/A;IIII9999;IIII9999;;0.00;0.00;0.00;0.00;500.00;0;0;0;0.00;500.00;02;07;2",
        ],
    };

    /// <summary>The CSV files of a result ZIP, each split into its rows.</summary>
    public static Dictionary<string, string[]> Csvs(byte[] zip) =>
        TestZip.Read(zip).ToDictionary(kv => kv.Key, kv => kv.Value.Split("\r\n"));
}
