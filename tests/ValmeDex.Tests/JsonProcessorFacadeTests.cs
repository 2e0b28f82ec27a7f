/*
 * Runs JsonProcessorFacade end to end over ZIPs that TestZip builds in memory from TestDte's JSON.
 * It checks the CSVs of the returned ZIP row by row against TestDte's expected tables, along with
 * each document's state, warnings and the run's counters. Every test gets a new facade and new
 * processors through Procesar, which sets the processing type and company NIT; only the two
 * catalogues are shared static state.
 */
using System.Globalization;
using Microsoft.Extensions.Logging.Abstractions;
using ValmeDex.Modules.JsonProcessor.Catalogs;
using ValmeDex.Modules.JsonProcessor.Contracts;
using ValmeDex.Modules.JsonProcessor.Models;
using ValmeDex.Modules.JsonProcessor.Models.Catalogo;
using ValmeDex.Modules.JsonProcessor.Options;
using ValmeDex.Modules.JsonProcessor.Services;
using ValmeDex.Modules.JsonProcessor.Services.Processors;

namespace ValmeDex.Tests;

public class JsonProcessorFacadeTests
{
    /// <summary>
    /// The CCF with NRC 1234-5 is expected as 12345 with 1;2;3;4 from the first entry. The FSE for
    /// 01234567-8 is expected to carry 3;1;4;2 from the second entry, which is keyed by DUI.
    /// </summary>
    private static readonly InMemoryProveedorCatalog Proveedores = new(
    [
        new ProveedorEntry { Nrc = "12345", Nombre = "Proveedor Uno", TipoOperacion = 1, Clasificacion = 2, Sector = 3, TipoCostoGasto = 4 },
        new ProveedorEntry { Dui = "012345678", Nombre = "Juan Pérez", EsSujetoExcluido = true, TipoOperacion = 3, Clasificacion = 1, Sector = 4, TipoCostoGasto = 2 },
    ]);

    private static readonly InMemoryClienteCatalog Clientes = new(
        [new ClienteEntry { Nit = "06141111111111", Nombre = "Cliente Uno", TipoOperacion = 1, TipoIngreso = 3 }], 2, 5);

    private static List<IDteProcessor> Compra() =>
        [new Dte03Processor(), new Dte05Processor(), new Dte06Processor(), new Dte07Processor(), new Dte09Processor(), new Dte14Processor()];

    private static List<IDteProcessor> Venta() =>
        [new VentaCcfProcessor(Clientes), new VentaCcfDte05Processor(Clientes), new VentaCcfDte06Processor(Clientes), new VentaFcfProcessor(Clientes), new VentaFcfDte11Processor(Clientes)];

    /// <summary>
    /// This company NIT equals TestDte.Json's default issuer NIT, so documents built without an
    /// issuer carry the company's own NIT.
    /// </summary>
    private static ProcessResult Procesar(byte[] zip, List<IDteProcessor> processors, TipoProcesamiento tipo = TipoProcesamiento.Compras) =>
        new JsonProcessorFacade(Proveedores, processors,
                new JsonProcessorFacadeOptions { TipoProcesamiento = tipo, EmpresaNit = "0614-999999-999-9" },
                NullLogger<JsonProcessorFacade>.Instance)
            .Procesar(zip);

    [Fact]
    public void Compras_WriteEachAnnexWithTheSupplierCatalogue()
    {
        var result = Procesar(TestZip.Build(TestDte.Compras()), Compra());

        Assert.True(result.Success);
        Assert.Equal(TestDte.CsvCompras, TestDte.Csvs(result.ZipContent!));
        Assert.Equal(TestDte.CsvCompras.Keys.Order(), result.Resumen.CsvGenerados.Order());
        Assert.Equal((5, 5, 0, 0), (result.Resumen.JsonsEncontrados, result.Resumen.JsonsProcesados, result.Resumen.JsonsConError, result.Resumen.JsonsOmitidos));

        var ccf = result.Documentos[0];
        // The name is expected as written in the JSON, semicolon included, and the date in ISO
        // form, while the CSV row shows 05/03/2026.
        Assert.Equal(("ccf.json", "aaaa-1111", "03", "2026-03-05", "Proveedor; Uno", EstadoDocumento.Procesado),
            (ccf.NombreArchivo, ccf.CodigoGeneracion, ccf.TipoDte, ccf.FechaEmision, ccf.NombreEmisor, ccf.Estado));
        Assert.Equal(["ANEXO DE COMPRAS.csv", "CASILLA 163.csv"], ccf.CsvContribuciones);
        Assert.Empty(ccf.Advertencias);
        // NRC 999 is not in the catalogue; its expected row leaves the catalogue columns empty,
        // and the document holds exactly one warning yet counts as processed.
        Assert.Contains("no encontrado en el catálogo", Assert.Single(result.Documentos[1].Advertencias));

        // The dates stay dd/MM/yyyy where the culture writes another date separator.
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        // Restoring the culture in finally keeps de-DE from reaching later tests on the same
        // thread, even when the assertion fails.
        try { Assert.Equal(TestDte.CsvCompras, TestDte.Csvs(Procesar(TestZip.Build(TestDte.Compras()), Compra()).ZipContent!)); }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void Ventas_WriteTheCcfAndFcfAnnexesWithTheClientCatalogue()
    {
        var result = Procesar(TestZip.Build(TestDte.Ventas()), Venta(), TipoProcesamiento.Ventas);

        Assert.Equal(TestDte.CsvVentas, TestDte.Csvs(result.ZipContent!));
        Assert.Empty(result.Documentos[0].Advertencias);
        // 0614-222 is not a catalogue client; its expected CCF row has 0;0 where the known
        // client's row has 1;3.
        Assert.Contains("No se encontró al receptor NIT=0614-222", Assert.Single(result.Documentos[1].Advertencias));
    }

    [Fact]
    public void Ambos_A03IsASaleWhenTheCompanyIssuedIt()
    {
        // The first issuer NIT is the company NIT without hyphens, and the expected annexes treat
        // it as a sale while the other NIT's 03 is a purchase.
        var zip = TestZip.Build(
            ("propio.json", TestDte.Json("03", "a1", new { nit = "06149999999999", nombre = "Empresa" }, new { totalGravada = 1 })),
            ("recibido.json", TestDte.Json("03", "b2", new { nit = "0614-5", nombre = "Otro" }, new { totalGravada = 1 })));

        var result = Procesar(zip, [.. Compra(), .. Venta()], TipoProcesamiento.Ambos);

        Assert.Equal(["ANEXO DE VENTAS CCF.csv"], result.Documentos[0].CsvContribuciones);
        Assert.Equal(["ANEXO DE COMPRAS.csv"], result.Documentos[1].CsvContribuciones);
    }

    [Fact]
    public void UnknownTypesAreSkippedAndBrokenDocumentsFailWhileTheRunGoesOn()
    {
        // Seven entries are written: a folder, a text file, a ._ file, an unknown type 99,
        // malformed JSON, a CCF with a null issuer name and one valid CCF.
        var zip = TestZip.Build(
            ("carpeta/", ""),
            ("leeme.txt", "texto"),
            ("carpeta/._ccf.json", "junk"),
            ("tipo99.json", TestDte.Json("99", "x9")),
            ("roto.json", "{ no es json"),
            ("sin-nombre.json", "{\"identificacion\":{\"tipoDte\":\"03\"},\"emisor\":{\"nombre\":null},\"resumen\":{}}"),
            TestDte.Compras()[0]);

        var result = Procesar(zip, Compra());

        Assert.True(result.Success);
        // Seven entries were written but six are expected in the total, and the four states below
        // show that only four entries count as JSON documents.
        Assert.Equal((6, 4, 1, 2, 1), (result.Resumen.TotalArchivosEnZip, result.Resumen.JsonsEncontrados,
            result.Resumen.JsonsProcesados, result.Resumen.JsonsConError, result.Resumen.JsonsOmitidos));
        Assert.Equal([EstadoDocumento.Omitido, EstadoDocumento.ConError, EstadoDocumento.ConError, EstadoDocumento.Procesado],
            result.Documentos.Select(d => d.Estado));
        Assert.NotNull(result.Documentos[1].Error);
        Assert.NotNull(result.Documentos[2].Error);
        Assert.Null(result.Documentos[0].Error);
    }

    [Fact]
    public void ABrokenZipFailsTheRun()
    {
        var result = Procesar("no es un zip"u8.ToArray(), Compra());

        Assert.False(result.Success);
        Assert.StartsWith("Error al procesar el ZIP:", Assert.Single(result.Errores));
    }
}
