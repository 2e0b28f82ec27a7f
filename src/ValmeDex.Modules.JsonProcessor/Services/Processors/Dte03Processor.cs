using System.Globalization;
using ValmeDex.Modules.JsonProcessor.Contracts;
using ValmeDex.Modules.JsonProcessor.Models.Catalogo;
using ValmeDex.Modules.JsonProcessor.Models.Csv;
using ValmeDex.Modules.JsonProcessor.Models.Dte;

namespace ValmeDex.Modules.JsonProcessor.Services.Processors;

/// <summary>
/// Maps received DTE type 03 to the purchases annex row, plus a suffered-perceptions row when the
/// summary carries perceived VAT. Members are virtual so 05 and 06 reuse it by overriding only
/// TipoDte.
/// </summary>
public class Dte03Processor : IDteProcessor
{
    public virtual string TipoDte => "03";
    public virtual string DteVersion => "1";
    public virtual string OutputVersion => "1";
    /// <summary>
    /// Emisor and Resumen are dereferenced without null checks when rows are built, so only
    /// documents with both are accepted.
    /// </summary>
    public virtual bool IsCompatible(DteDocument documento, System.Text.Json.JsonElement rawDocument) =>
        documento.Emisor != null && documento.Resumen != null;

    public IEnumerable<CsvContribucion> Procesar(DteDocument documento, System.Text.Json.JsonElement rawDocument, IProveedorCatalog proveedorCatalog)
    {
        // The same list is filled while the first row is built and handed out with it; the
        // iterator is lazy, so warnings appear only once the sequence is enumerated.
        var advertencias = new List<string>();
        var proveedor = ResolverProveedor(documento.Emisor, proveedorCatalog);

        yield return new CsvContribucion
        {
            NombreCsv = "ANEXO DE COMPRAS.csv",
            Fila = BuildAnexoComprasRow(documento, proveedor, advertencias),
            Advertencias = advertencias
        };

        // A null Resumen makes the comparison false, so no perceptions row is produced; zero or
        // negative perceived VAT also skips it.
        if (documento.Resumen?.IvaPerci1 > 0)
        {
            yield return new CsvContribucion
            {
                NombreCsv = "CASILLA 163.csv",
                Fila = BuildCasilla163Row(documento),
                Advertencias = new List<string>()
            };
        }
    }

    /// <summary>
    /// Construye la fila CSV para Anexo de Compras (DTE remoto 03).
    /// 21 alias posicionales — ORDEN OBLIGATORIO.
    /// </summary>
    protected virtual string BuildAnexoComprasRow(DteDocument doc, ProveedorEntry? proveedor, List<string> advertencias)
    {
        var id = doc.Identificacion;
        var emisor = doc.Emisor;
        var re = doc.Resumen;

        var fecha = ParseFecha(id.FecEmi);
        var claseDocumento = "4"; // Casilla 161 — código fijo "4"
        var tipoDte = id.TipoDte;
        // Example: "ab12-cd34" becomes "AB12CD34".
        var numeroControl = id.CodigoGeneracion.Replace("-", "").ToUpper();
        var nitNrc = ResolverNitNrc(emisor, proveedor);
        var nombre = SanitizarNombre(emisor.Nombre);
        var exentasNoSuj = FormatDecimal(CalcularExentasNoSuj(re, proveedor));
        var comprasInternas = FormatDecimal(re.TotalGravada - re.DescuGravada); // Casilla 57
        // Only the first tribute with code "20" counts; when none exists the column is "0.00".
        var iva = FormatDecimal(re.Tributos.FirstOrDefault(t => t.Codigo == "20")?.Valor ?? 0); // IVA 13% — casilla 62
        var total = FormatDecimal(re.MontoTotalOperacion); // Total compras — casilla 63
        var dui = proveedor?.Dui?.Replace("-", "") ?? string.Empty; // Casilla 164
        string tipoOp, clasificacion, sector, tipoCostoGasto;
        // Without a catalog match the four income-tax columns stay empty and the row is still
        // emitted, with a warning attached.
        if (proveedor != null)
        {
            tipoOp = proveedor.TipoOperacion.ToString();   // Casilla 24
            clasificacion = proveedor.Clasificacion.ToString(); // Casilla 25
            sector = proveedor.Sector.ToString();             // Casilla 26
            tipoCostoGasto = proveedor.TipoCostoGasto.ToString(); // Casilla 27
        }
        else
        {
            advertencias.Add($"Proveedor NIT={emisor.Nit} NRC={emisor.Nrc} no encontrado en el catálogo de proveedores. " +
                "Campos ISR (Tipo Operación, Clasificación, Sector, Tipo Costo/Gasto) se dejarán vacíos.");
            tipoOp = string.Empty;
            clasificacion = string.Empty;
            sector = string.Empty;
            tipoCostoGasto = string.Empty;
        }
        var tipoDocProv = "3";

        // The output is positional: adding, removing or reordering an entry shifts every later
        // column in the file.
        return string.Join(";",
            new[]
            {
                fecha,              // 161: Fecha de documento dd/mm/aaaa
                claseDocumento,     // 161: Clase de documento
                tipoDte,            // 162: Tipo de documento
                numeroControl,      // 159: Número de control (UUID sin guiones)
                nitNrc,             // 160: NRC o NIT del proveedor
                nombre,             // 160: Nombre del proveedor
                exentasNoSuj,       // 58: Total exentas + no sujetas
                "0.00",             // 59: Internas exentas no sujetas
                "0.00",             // 60: Impresiones por pagar (no aplica DTEs remotos)
                comprasInternas,    // 57: Gravadas - descuento
                "0.00",             // 58: Impuestos internos
                "0.00",             // 61: Anticipos a cuenta
                "0.00",
                iva,                // 62: IVA 13%
                total,              // 63: Total de compras = re.MontoTotalOperacion
                dui,                // 164: Número de documento del proveedor SIN guiones
                tipoOp,             // 24: Tipo de operación
                clasificacion,      // 25: Clasificación
                sector,             // 26: Sector
                tipoCostoGasto,     // 27: Tipo costo/gasto local
                tipoDocProv         // Código tipo documento proveedor
            });
    }

    /// <summary>
    /// Adds the fuel tributes D1 and C8 only when the catalog marks the supplier as fuel-exempt; a
    /// missing supplier or a false flag leaves just exempt + non-subject + non-taxed. Example:
    /// 10.00 + 5.00 + 0 plus D1 2.00 and C8 1.00 gives 18.00.
    /// </summary>
    private static decimal CalcularExentasNoSuj(Resumen re, ProveedorEntry? proveedor)
    {
        var totalExentasNoSuj = re.TotalExenta + re.TotalNoSuj + re.TotalNoGravado;
        if (proveedor?.EsCombustibleExento != true) return totalExentasNoSuj;

        var d1 = re.Tributos.FirstOrDefault(t => t.Codigo == "D1")?.Valor ?? 0m;
        var c8 = re.Tributos.FirstOrDefault(t => t.Codigo == "C8")?.Valor ?? 0m;
        return totalExentasNoSuj + d1 + c8;
    }

    // ══════════════════════════════════════════════════════════════════
    // HELPERS Y UTILIDADES
    // ══════════════════════════════════════════════════════════════════

    /// <summary>
    /// Construye la fila CSV para Casilla 163 (Percepciones sufridas).
    /// 9 alias posicionales.
    /// </summary>
    private static string BuildCasilla163Row(DteDocument doc)
    {
        var id = doc.Identificacion;
        var emisor = doc.Emisor;
        var re = doc.Resumen;

        var nit = emisor.Nit?.Replace("-", "") ?? string.Empty;
        var fecha = ParseFecha(id.FecEmi);
        // The reception seal goes here, not the generation code, which has its own column below.
        var sello = doc.GetSello().Replace("-", "").ToUpper();
        var numeroControl = id.CodigoGeneracion.Replace("-", "").ToUpper();
        // Same taxable-minus-discount base as column 57 of the purchases annex.
        var comprasInternas = FormatDecimal(re.TotalGravada - re.DescuGravada);
        var ivaPercibido = FormatDecimal(re.IvaPerci1);
        var tipoDocProv = "8"; // Código tipo documento para percepciones

        return string.Join(";",
            new[]
            {
                nit,                    // 99: NIT del proveedor
                fecha,                  // 100: Fecha documento dd/mm/aaaa
                id.TipoDte,             // 101: Tipo documento
                sello,                  // 101: Sello recibido (NUNCA codigoGeneracion)
                numeroControl,          // 103: Número de control
                comprasInternas,        // 105: Valor operación (decimal)
                ivaPercibido,           // 106: IVA percibido = re.IvaPerci1
                string.Empty,          // 107: UUID código generación relacionado — siempre vacío
                tipoDocProv             // Código tipo documento proveedor
            });
    }

    /// <summary>
    /// Resuelve proveedor por NRC (primero) con fallback a NIT.
    /// Retorna null si no se encuentra.
    /// </summary>
    private static ProveedorEntry? ResolverProveedor(Emisor? emisor, IProveedorCatalog catalogo)
    {
        // NRC is tried first; NIT is consulted only when NRC is empty or not found in the catalog.
        if (emisor is null) return null;
        if (!string.IsNullOrEmpty(emisor.Nrc))
        {
            var porNrc = catalogo.BuscarPorNrc(emisor.Nrc);
            if (porNrc != null) return porNrc;
        }

        if (!string.IsNullOrEmpty(emisor.Nit))
        {
            var porNit = catalogo.BuscarPorNit(emisor.Nit);
            if (porNit != null) return porNit;
        }

        return null;
    }

    /// <summary>
    /// Determina campo 160 (NRC o NIT del proveedor).
    /// Si proveedor.Dui != null → retorna string.Empty (vacío).
    /// Si proveedor tiene NRC → remueve ceros a la izquierda + guiones.
    /// Si no tiene NRC → usa NIT con guiones removidos.
    /// </summary>
    private static string ResolverNitNrc(Emisor em, ProveedorEntry? proveedor)
    {
        // Si proveedor tiene DUI → campo 160 SIEMPRE VACÍO
        if (!string.IsNullOrEmpty(proveedor?.Dui))
            return string.Empty;

        // Leading zeros are trimmed before hyphens are removed, so only zeros ahead of the first
        // non-zero character go. Example: "0012-3" becomes "123".
        if (!string.IsNullOrEmpty(em.Nrc))
            return em.Nrc.TrimStart('0').Replace("-", "");

        return em.Nit?.Replace("-", "") ?? string.Empty;
    }

    /// <summary>
    /// Limpia el nombre para CSV: reemplaza ";" ' " y saltos de línea por vacío + trim.
    /// </summary>
    internal static string SanitizarNombre(string nombre)
    {
        // Removes the column separator and quote characters so the name cannot split or break the
        // semicolon row.
        return nombre
            .Replace(";", "")
            .Replace("'", "")
            .Replace("\"", "")
            .Replace("\n", "")
            .Replace("\r", "")
            .Trim();
    }

    /// <summary>
    /// Formatea decimal a "F2" con InvariantCulture → punto como separador.
    /// </summary>
    internal static string FormatDecimal(decimal value)
    {
        // InvariantCulture keeps a dot as the decimal separator regardless of server culture; a
        // comma would collide with nothing here but would break numeric parsing downstream.
        // Example: 1234.5 gives "1234.50".
        return value.ToString("F2", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Convierte "2026-02-27" → "27/02/2026" usando CultureInfo.InvariantCulture.
    /// </summary>
    internal static string ParseFecha(string fecEmi)
    {
        if (DateTime.TryParseExact(fecEmi, "yyyy-MM-dd", CultureInfo.InvariantCulture,
            DateTimeStyles.None, out var fecha))
        {
            // Example: "2026-02-27" gives "27/02/2026".
            return fecha.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
        }
        // Input that does not match yyyy-MM-dd is passed through unchanged instead of failing the
        // row.
        return fecEmi; // fallback si no parsea
    }
}
