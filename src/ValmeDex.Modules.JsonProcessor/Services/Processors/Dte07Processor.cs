using System.Globalization;
using System.Text.Json;
using ValmeDex.Modules.JsonProcessor.Contracts;
using ValmeDex.Modules.JsonProcessor.Models.Csv;
using ValmeDex.Modules.JsonProcessor.Models.Dte;

namespace ValmeDex.Modules.JsonProcessor.Services.Processors;

/// <summary>
/// Procesador para DTE Tipo 07 — Comprobante de Retención.
/// Solo retorna retenciones de IVA (CASILLA 162).
/// </summary>
public class Dte07Processor : IDteProcessor
{
    public string TipoDte => "07";
    public string DteVersion => "1";
    public string OutputVersion => "1";

    /// <summary>
    /// Emisor and Resumen are dereferenced without null checks when the row is built, so both are
    /// required.
    /// </summary>
    public bool IsCompatible(DteDocument documento, JsonElement rawDocument) =>
        documento.Emisor != null && documento.Resumen != null;

    public IEnumerable<CsvContribucion> Procesar(DteDocument documento, JsonElement rawDocument, IProveedorCatalog proveedorCatalog)
    {
        // Always exactly one row per document, with no supplier lookup and no warnings.
        yield return new CsvContribucion
        {
            NombreCsv = "CASILLA 162.csv",
            Fila = BuildCasilla162Row(documento),
            Advertencias = new List<string>()
        };
    }

    private static string BuildCasilla162Row(DteDocument doc)
    {
        var id = doc.Identificacion;
        var emisor = doc.Emisor;
        var re = doc.Resumen;

        var nit = emisor.Nit?.Replace("-", "") ?? string.Empty;
        var fecha = ParseFecha(id.FecEmi);
        var tipoDte = id.TipoDte;
        // Reception seal with hyphens removed and upper-cased, as the 162 schedule expects.
        var sello = doc.GetSello().Replace("-", "").ToUpper();
        var numeroControl = id.CodigoGeneracion.Replace("-", "").ToUpper();
        var totalSujetoRetencion = FormatDecimal(re.TotalSujetoRetencion);
        var ivaRetenido = FormatDecimal(re.TotalIVAretenido);
        var tipoDocProv = "7";    // Código tipo documento para retenciones

        return string.Join(";",
            new[]
            {
                nit,              // 98: NIT del proveedor
                fecha,            // 99: Fecha documento dd/mm/aaaa
                tipoDte,          // 100: Tipo documento = 07
                sello,            // 101: Sello recibido (sin guiones, uppercase)
                numeroControl,    // 103: Número de control (sin guiones)
                totalSujetoRetencion,  // 104: Total sujeto retención — re.TotalSujetoRetencion
                ivaRetenido,      // 105: IVA retenido — re.TotalIVAretenido
                string.Empty,     // 106: UUID código generación relacionado — siempre vacío
                tipoDocProv       // Código tipo documento proveedor
            });
    }

    /// <summary>
    /// Invariant culture keeps a dot decimal separator. Example: 12.5 gives "12.50".
    /// </summary>
    private static string FormatDecimal(decimal value) =>
        value.ToString("F2", CultureInfo.InvariantCulture);

    /// <summary>
    /// Unparseable dates are returned unchanged; a valid "2026-02-27" gives "27/02/2026".
    /// </summary>
    private static string ParseFecha(string fecEmi)
    {
        if (DateTime.TryParseExact(fecEmi, "yyyy-MM-dd", CultureInfo.InvariantCulture,
            DateTimeStyles.None, out var fecha))
        {
            return fecha.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
        }
        return fecEmi;
    }
}
