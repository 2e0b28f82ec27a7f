/*
 * Turns one sales DTE into a single semicolon-separated row for the CCF sales annex CSV. Procesar
 * is an iterator that yields one contribution, so the row and its warnings are built only when the
 * sequence is enumerated. Identification and summary fields are reformatted. The receptor is
 * looked up in the client catalog by NIT, then by NRC, and the operation and income types come
 * from that entry, falling back to 0 with a warning. A type derived from the summary totals is
 * used only to warn when it disagrees with the catalog.
 */
using System.Text.Json;
using ValmeDex.Modules.JsonProcessor.Contracts;
using ValmeDex.Modules.JsonProcessor.Models;
using ValmeDex.Modules.JsonProcessor.Models.Catalogo;
using ValmeDex.Modules.JsonProcessor.Models.Csv;
using ValmeDex.Modules.JsonProcessor.Models.Dte;

namespace ValmeDex.Modules.JsonProcessor.Services.Processors;

public class VentaCcfProcessor : IDteProcessor
{
    private readonly IClienteCatalog _clienteCatalog;

    public VentaCcfProcessor(IClienteCatalog clienteCatalog)
    {
        _clienteCatalog = clienteCatalog;
    }

    /// <summary>
    /// Subclasses override this for types 05 and 06, but column 03 of the row always takes the type
    /// from the document itself.
    /// </summary>
    public virtual string TipoDte => "03";
    public virtual string DteVersion => "1";
    public virtual string OutputVersion => "1";
    public ProcessorMode Mode => ProcessorMode.Venta;

    /// <summary>
    /// Only Emisor and Resumen must be present; a missing Receptor is tolerated, and the row
    /// builder reads it through null-conditional access.
    /// </summary>
    public virtual bool IsCompatible(DteDocument documento, JsonElement rawDocument)
    {
        return documento.Emisor != null && documento.Resumen != null;
    }

    public IEnumerable<CsvContribucion> Procesar(DteDocument documento, JsonElement rawDocument, IProveedorCatalog proveedorCatalog)
    {
        var advertencias = new List<string>();

        // The same list instance is filled by the row builder and handed out as Advertencias.
        yield return new CsvContribucion
        {
            NombreCsv = "ANEXO DE VENTAS CCF.csv",
            Fila = BuildAnexoVentasCcfRow(documento, advertencias),
            Advertencias = advertencias
        };
    }

    private string BuildAnexoVentasCcfRow(DteDocument doc, List<string> advertencias)
    {
        var id = doc.Identificacion;
        var re = doc.Resumen;
        var rec = doc.Receptor;

        string fecha = ParseFecha(id.FecEmi);
        string tipoDoc = id.TipoDte;
        // Control number and generation code lose their hyphens, and the generation code is also
        // upper-cased.
        string numControl = id.NumeroControl.Replace("-", "");
        string selloRecibido = doc.GetSello();
        string codigoGeneracion = id.CodigoGeneracion.Replace("-", "").ToUpper();

        string receptorNit, receptorDoc;
        // Document type 13 puts the number in column 17 and leaves the NIT column empty. Any other
        // type, or a null receptor, puts the NIT in column 08 and leaves column 17 empty.
        if (rec?.TipoDocumento == "13")
        {
            receptorNit = "";
            receptorDoc = rec.NumDocumento?.Replace("-", "") ?? "";
        }
        else
        {
            receptorNit = rec?.Nit?.Replace("-", "") ?? "";
            receptorDoc = "";
        }

        string nombreReceptor = SanitizarNombre(rec?.Nombre ?? "");
        string totalNoSuj = FormatDecimal(re.TotalNoSuj);
        string totalExenta = FormatDecimal(re.TotalExenta);
        string totalGravada = FormatDecimal(re.TotalGravada);
        // Debit fiscal is the value of tribute code "20". If that tribute is absent, the column
        // becomes 0.00.
        var tributoCodigo20 = re.Tributos.FirstOrDefault(t => t.Codigo == "20");
        string debitoFiscal = FormatDecimal(tributoCodigo20?.Valor ?? 0);
        string ivaRetenido = FormatDecimal(re.IvaRete1);
        string retRentaMonto = FormatDecimal(re.ReteRenta);
        string montoTotalOp = FormatDecimal(re.MontoTotalOperacion);

        // NIT receptor es el cliente
        ClienteEntry? cliente = null;
        // The catalog lookup uses the NIT as received, hyphens included. NRC is tried only when
        // the NIT is empty or has no match.
        if (!string.IsNullOrEmpty(rec?.Nit))
            cliente = _clienteCatalog.BuscarPorNit(rec.Nit);
        if (cliente == null && !string.IsNullOrEmpty(rec?.Nrc))
            cliente = _clienteCatalog.BuscarPorNrc(rec.Nrc);

        if (cliente == null)
        {
            advertencias.Add(
                $"AVISO: No se encontró al receptor NIT={rec?.Nit} en el catálogo de clientes " +
                $"para documento {id.CodigoGeneracion}. Se usarán valores 0.");
        }

        // Without a catalog entry, both columns become "0", matching the warning above.
        string tipoOperacion = (cliente?.TipoOperacion ?? 0).ToString();
        string tipoIngreso = (cliente?.TipoIngreso ?? 0).ToString();

        int tipoOperacionDte = CalcularTipoOperacionDte(re);
        // This warns only when the catalog entry exists and the derived type is known (non-zero).
        // The catalog value is still written either way.
        if (cliente != null && tipoOperacionDte != 0 && tipoOperacionDte != cliente.TipoOperacion)
        {
            advertencias.Add(
                $"AVISO: tipoOperacion del catálogo ({cliente.TipoOperacion}) " +
                $"no coincide con el valor calculado del DTE ({tipoOperacionDte}) " +
                $"para documento {id.CodigoGeneracion}. Se usará el valor del catálogo.");
        }

        // 20 columns per CCF spec — orden exacto según _SpecCCF_CSV.txt
        string[] cols =
        {
            fecha,                  // 01 Fecha emision
            "4",                    // 02 Clase documento
            tipoDoc,                // 03 Tipo documento
            numControl,             // 04 N Control
            selloRecibido,          // 05 Sello Recibido
            codigoGeneracion,       // 06 Codigo de generacion
            "",                     // 07 N de resolucion
            receptorNit,            // 08 NIT
            nombreReceptor,         // 09 Nombre receptor
            totalNoSuj,             // 10 Total no sujeto
            totalExenta,            // 11 Total exenta
            totalGravada,           // 12 Total gravada
            debitoFiscal,           // 13 Debito Fiscal
            ivaRetenido,            // 14 Iva Retenido
            retRentaMonto,          // 15 Renta retenido monto
            montoTotalOp,           // 16 Monto total operacion
            receptorDoc,            // 17 Num documento
            tipoOperacion,          // 18 Tipo operacion
            tipoIngreso,            // 19 Tipo ingreso
            "1"                     // 20 Estado
        };

        // Names were stripped of semicolons, so joining keeps exactly 20 columns.
        return string.Join(";", cols);
    }

    /// <summary>
    /// tipoOperacion del receptor según resumen DTE:
    /// 1 = aplica gravada (total_gravada)
    /// 2 = aplica exenta (total_exenta)
    /// 3 = no aplica (total_no_sujeto)
    /// Si hay mezcla entre dos tipos o algún otro error, retorna 0.
    /// </summary>
    private static int CalcularTipoOperacionDte(Resumen re)
    {
        // Only strictly positive totals count. Gravada 100 alone gives 1. Gravada 100 with exenta
        // 50 gives two types, so the result is 0. All totals at zero also give 0.
        bool hayGravada = re.TotalGravada > 0;
        bool hayExenta = re.TotalExenta > 0;
        bool hayNoSujeto = re.TotalNoSuj > 0;

        // Contar cuántos tipos tienen valor
        int tiposConValor = (hayGravada ? 1 : 0) + (hayExenta ? 1 : 0) + (hayNoSujeto ? 1 : 0);

        // Si hay mezcla o ninguno tiene valor, error
        if (tiposConValor != 1)
        {
            return 0;
        }

        // Solo uno tiene valor, retornar su código
        if (hayGravada)  return 1;  // Aplica gravada
        if (hayExenta)   return 2;  // Aplica exenta
        return 3;                    // No aplica
    }

    /// <summary>
    /// Removes separators, quotes and line breaks so a name cannot split the CSV field or the row.
    /// </summary>
    private static string SanitizarNombre(string nombre) =>
        nombre.Replace(";", "").Replace("'", "").Replace("\"", "")
              .Replace("\n", "").Replace("\r", "").Trim();

    /// <summary>
    /// Always uses two decimals, a dot and no grouping, so 1234.5 becomes "1234.50" whatever the
    /// machine culture.
    /// </summary>
    private static string FormatDecimal(decimal value) =>
        value.ToString("F2", System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>
    /// Converts yyyy-MM-dd to dd/MM/yyyy. Text in any other shape passes through unchanged instead
    /// of failing.
    /// </summary>
    private static string ParseFecha(string fecEmi)
    {
        if (DateTime.TryParseExact(fecEmi, "yyyy-MM-dd",
            System.Globalization.CultureInfo.InvariantCulture,
            System.Globalization.DateTimeStyles.None, out var dt))
            return dt.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
        return fecEmi;
    }
}
