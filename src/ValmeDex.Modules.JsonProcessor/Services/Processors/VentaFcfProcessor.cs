using System.Text.Json;
using ValmeDex.Modules.JsonProcessor.Contracts;
using ValmeDex.Modules.JsonProcessor.Models;
using ValmeDex.Modules.JsonProcessor.Models.Csv;
using ValmeDex.Modules.JsonProcessor.Models.Dte;

namespace ValmeDex.Modules.JsonProcessor.Services.Processors;

/// <summary>
/// Builds the FCF sales annex row; the catalog supplies the same operation and income type for
/// every document, with no per-receptor lookup.
/// </summary>
public class VentaFcfProcessor : IDteProcessor
{
    /// <summary>
    /// Internal rather than protected, so subclasses in this assembly read it directly.
    /// </summary>
    internal readonly IClienteCatalog _clienteCatalog;
    protected const string FcfCsvName = "ANEXO DE VENTAS FCF.csv";

    public VentaFcfProcessor(IClienteCatalog clienteCatalog)
    {
        _clienteCatalog = clienteCatalog;
    }

    public virtual string TipoDte => "01";
    public virtual string DteVersion => "1";
    public virtual string OutputVersion => "1";
    public ProcessorMode Mode => ProcessorMode.Venta;

    public virtual bool IsCompatible(DteDocument documento, JsonElement rawDocument)
    {
        return documento.Emisor != null && documento.Resumen != null;
    }

    public virtual IEnumerable<CsvContribucion> Procesar(
        DteDocument documento,
        JsonElement rawDocument,
        IProveedorCatalog proveedorCatalog)
    {
        var id = documento.Identificacion;
        var re = documento.Resumen;

        var numControl = id.NumeroControl.Replace("-", "");
        var sello      = documento.GetSello();
        var codGen     = id.CodigoGeneracion.Replace("-", "").ToUpperInvariant();

        // Fecha en formato d/M/yyyy
        var fechaEmi = FormatDate(id.FecEmi); // d/M/yyyy

        var totExe  = Fmt(re.TotalExenta);
        var totNS   = Fmt(re.TotalNoSuj);
        var totGrav = Fmt(re.TotalGravada);
        // Total sale is the sum of the three totals, e.g. 10.00 + 0.00 + 5.50 gives "15.50"; it is
        // not taken from MontoTotalOperacion.
        var totDoc  = Fmt(re.TotalExenta + re.TotalNoSuj + re.TotalGravada);
        var tipoOp  = _clienteCatalog.TipoOperacion.ToString("D2");
        var tipoIng = _clienteCatalog.TipoIngreso.ToString("D2");

        // 23 columnas, en este orden
        yield return new CsvContribucion
        {
            NombreCsv = FcfCsvName,
            Fila = string.Join(";", new[]
            {
                fechaEmi,   // 01 Fecha emisión
                "4",        // 02 Clase documento
                id.TipoDte, // 03 Tipo documento
                numControl, // 04 N Control
                sello,      // 05 Sello Recibido
                "N/A",      // 06 N de resolución
                "N/A",      // 07 Serie
                codGen,     // 08 Número del documento
                codGen,     // 09 Código de generación
                "",         // 10 Nombre
                totExe,     // 11 Ventas exentas
                "0.00",     // 12 Ventas no sujetas
                totNS,      // 13 Ventas no sujetas
                totGrav,    // 14 Ventas gravadas locales
                "0",        // 15 Exportaciones dentro del área de Centroamérica
                "0",        // 16 Exportaciones fuera del área de Centroamérica
                "0",        // 17 Exportaciones de servicios
                "0",        // 18 Multiplicador de país (extranjeros) — no operativo
                "0.00",     // 19 Sumatoria mul.país por ventas gravadas locales — no operativo
                totDoc,     // 20 Total venta gravada
                tipoOp,     // 21 Tipo de venta o de operación
                tipoIng,    // 22 Tipo de ingreso
                "2"         // 23 Estado del anexo
            })
        };
    }

    /// <summary>
    /// Unlike the CCF date, this drops leading zeros: "2026-03-05" becomes "5/3/2026". Input
    /// without three numeric dash-separated parts is returned unchanged.
    /// </summary>
    protected static string FormatDate(string fecEmi)
    {
        // DTE: "2026-03-20" → d/M/yyyy
        var parts = fecEmi.Split('-');
        if (parts.Length == 3 &&
            int.TryParse(parts[0], out var yyyy) &&
            int.TryParse(parts[1], out var mm) &&
            int.TryParse(parts[2], out var dd))
            return $"{dd}/{mm}/{yyyy}";
        return fecEmi;
    }

    protected static string Fmt(decimal v) => v.ToString("F2", System.Globalization.CultureInfo.InvariantCulture);
}
