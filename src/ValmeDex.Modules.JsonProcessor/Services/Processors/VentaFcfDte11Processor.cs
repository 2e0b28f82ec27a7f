using ValmeDex.Modules.JsonProcessor.Contracts;
using ValmeDex.Modules.JsonProcessor.Models;
using ValmeDex.Modules.JsonProcessor.Models.Csv;
using ValmeDex.Modules.JsonProcessor.Models.Dte;

namespace ValmeDex.Modules.JsonProcessor.Services.Processors;

/// <summary>
/// DTE 11 — Factura de Exportación (FEX).
/// Exclusiva para receptores extranjeros: sin IVA, sin NIT, sin NRC.
/// </summary>
public class VentaFcfDte11Processor : VentaFcfProcessor
{
    public VentaFcfDte11Processor(IClienteCatalog clienteCatalog) : base(clienteCatalog) { }

    public override string TipoDte => "11";

    /// <summary>
    /// Writes into the same FCF file as type 01 but puts the whole amount in columns 15 and 20,
    /// with every local sales column fixed at 0.00.
    /// </summary>
    public override IEnumerable<CsvContribucion> Procesar(
        DteDocument documento,
        System.Text.Json.JsonElement rawDocument,
        IProveedorCatalog proveedorCatalog)
    {
        var id = documento.Identificacion;
        var re = documento.Resumen;

        var numControl = id.NumeroControl.Replace("-", "");
        var sello      = documento.GetSello();
        var codGen     = id.CodigoGeneracion.Replace("-", "").ToUpperInvariant();

        // Fecha en formato d/M/yyyy
        var fechaEmi = FormatDate(id.FecEmi); // d/M/yyyy

        var montoTotal   = Fmt(re.MontoTotalOperacion);
        // TipoOperacion comes from the catalog and is zero-padded to two digits, e.g. 3 becomes
        // "03"; tipo de ingreso is always "07" for this type.
        var tipoOp       = _clienteCatalog.TipoOperacion.ToString("D2");

        // 23 columnas, en este orden
        yield return new CsvContribucion
        {
            NombreCsv = FcfCsvName,
            Fila = string.Join(";", new[]
            {
                fechaEmi,   // 01 Fecha emisión
                "4",        // 02 Clase documento
                TipoDte,    // 03 Tipo documento
                numControl, // 04 N Control
                sello,      // 05 Sello Recibido
                "N/A",      // 06 N de resolución
                "N/A",      // 07 Serie
                codGen,     // 08 Número del documento
                codGen,     // 09 Código de generación
                "",         // 10 Nombre
                "0.00",     // 11 Ventas exentas
                "0.00",     // 12 Ventas no sujetas
                "0.00",     // 13 Ventas no sujetas
                "0.00",     // 14 Ventas gravadas locales
                montoTotal, // 15 Exportaciones dentro del área de Centroamérica
                "0",        // 16 Exportaciones fuera del área de Centroamérica
                "0",        // 17 Exportaciones de servicios
                "0",        // 18 Multiplicador de país (extranjeros) — no operativo
                "0.00",     // 19 Sumatoria mul.país por ventas gravadas locales — no operativo
                montoTotal, // 20 Total venta
                tipoOp,     // 21 Tipo de venta o de operación
                "07",       // 22 Tipo de ingreso
                "2",        // 23 Estado del anexo
            })
        };
    }
}
