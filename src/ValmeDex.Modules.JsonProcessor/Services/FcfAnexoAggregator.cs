using System.Globalization;
using ValmeDex.Modules.JsonProcessor.Contracts;

namespace ValmeDex.Modules.JsonProcessor.Services;

/// <summary>
/// Construye el Anexo para clientes con codemision = 'FCF'.
/// Lee las filas de detalle (tipo 4 del layout Procesopagos) ya generadas
/// y las agrega por FecEmi + TipoDte → una fila por día y tipo.
/// Columnas inválidas para FCF se escriben como "N/A".
/// </summary>
public static class FcfAnexoAggregator
{
    private const string Na = "N/A";

    /// <summary>
    /// Returns one line per FecEmi and TipoDte pair in the input. Empty input, or input where no
    /// row parses, gives an empty list.
    /// </summary>
    public static IReadOnlyList<string> Agregar(
        IEnumerable<string> detailRows,
        IClienteCatalog clienteCatalog)
    {
        // Parsear cada fila de detalle (tipo 4 del layout Procesopagos)
        var rows = detailRows
            .Select(ParseDetailRow)
            .Where(r => r != null)
            .ToList();

        // Agrupar por FecEmi + TipoDte
        var grupos = rows
            .GroupBy(r => (r!.FecEmi, r.TipoDte))
            .OrderBy(g => g.Key.FecEmi)
            .ThenBy(g => g.Key.TipoDte);

        var resultado = new List<string>();

        foreach (var grupo in grupos)
        {
            // Sorting HorEmi as text puts the earliest time first only while times are
            // zero-padded. Rows with the same time keep their input order, because OrderBy is
            // stable.
            var items = grupo.OrderBy(r => r!.HorEmi).ToList();
            // A group always has at least one row, so First and Last cannot throw. With a single
            // row, both UUID columns hold the same value.
            var uuidIni = items.First()!.Uuid;
            var uuidFin = items.Last()!.Uuid;
            var montoExento = items.Sum(r => r!.Exenta);
            var montoNoSuj = items.Sum(r => r!.NoSuj);
            var montoGravado = items.Sum(r => r!.Gravada);
            var montoExportCen = items.Sum(r => r!.ExportCentro);
            var montoExportFue = items.Sum(r => r!.ExportFuera);
            var montoZF = items.Sum(r => r!.ZonaFranca);
            // The total covers only the six summed amounts. The columns written as a fixed "0.00"
            // add nothing to it.
            var montoTotal = montoExento + montoNoSuj + montoGravado
                           + montoExportCen + montoExportFue + montoZF;

            // The original FecEmi text is still the group key, so an unparseable date forms its
            // own group and is written as received.
            var fecEmi = ParseFecha(grupo.Key.FecEmi);

            resultado.Add(string.Join(";",
                fecEmi,                           // Fecha de emisión
                "4",                              // Línea Anexo = 4
                grupo.Key.TipoDte,                // Tipo de documento
                Na, Na, Na, Na,                   // NITS receptor (inválidos FCF)
                uuidIni,                          // UUID inicial
                uuidFin,                          // UUID final
                "",                               // Resolución anterior
                Fmt(montoExento),                 // Monto exento
                "0.00",                           // Monto ND Exento
                Fmt(montoNoSuj),                  // Monto no sujeto
                Fmt(montoGravado),                // Monto gravado
                Fmt(montoExportCen),              // Exportaciones Centroamérica
                Fmt(montoExportFue),              // Exportaciones fuera Centroamérica
                "0.00",                           // Exportación en servicios
                Fmt(montoZF),                     // Zona franca
                "0.00",                           // CxC ventas DTE
                Fmt(montoTotal),                  // Monto total
                clienteCatalog.TipoOperacion.ToString(), // Tipo de operación
                clienteCatalog.TipoIngreso.ToString(),   // Tipo de ingreso
                "2"                               // Estado: Vigente
            ));
        }

        return resultado;
    }

    private static DetailRow? ParseDetailRow(string line)
    {
        // A line with fewer than 10 fields is dropped without notice. Fields beyond index 9 are
        // ignored.
        var c = line.Split('\t');
        // Fields: 0=FecEmi, 1=TipoDte, 2=UUID, 3=HorEmi,
        // then: Exenta, NoSuj, Gravada, ExportCen, ExportFue, ZonaFranca ...
        if (c.Length < 10) return null;
        return new DetailRow
        {
            FecEmi        = c[0],
            TipoDte       = c[1],
            Uuid          = c[2],
            HorEmi        = c[3],
            Exenta        = ParseDec(c[4]),
            NoSuj         = ParseDec(c[5]),
            Gravada       = ParseDec(c[6]),
            ExportCentro  = ParseDec(c[7]),
            ExportFuera   = ParseDec(c[8]),
            ZonaFranca    = ParseDec(c[9])
        };
    }

    /// <summary>
    /// An amount that does not parse counts as 0, so its row stays in the group and in the UUID
    /// range. NumberStyles.Any also accepts thousands separators, so "1,234.50" reads as 1234.50.
    /// </summary>
    private static decimal ParseDec(string s)
        => decimal.TryParse(s, NumberStyles.Any,
               CultureInfo.InvariantCulture, out var d) ? d : 0m;

    /// <summary>
    /// Always uses two decimals and a dot separator, for example 1500 becomes "1500.00".
    /// </summary>
    private static string Fmt(decimal v) => v.ToString("F2", CultureInfo.InvariantCulture);

    /// <summary>Convierte yyyy-MM-dd → dd/MM/yyyy.</summary>
    private static string ParseFecha(string fecEmi)
    {
        if (DateTime.TryParseExact(fecEmi, "yyyy-MM-dd",
                CultureInfo.InvariantCulture, DateTimeStyles.None, out var dt))
            return dt.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
        // Falls back to the raw text when the date is not exactly yyyy-MM-dd.
        return fecEmi;
    }

    private sealed class DetailRow
    {
        public string FecEmi { get; init; } = string.Empty;
        public string TipoDte { get; init; } = string.Empty;
        public string Uuid { get; init; } = string.Empty;
        public string HorEmi { get; init; } = string.Empty;
        public decimal Exenta { get; init; }
        public decimal NoSuj { get; init; }
        public decimal Gravada { get; init; }
        public decimal ExportCentro { get; init; }
        public decimal ExportFuera { get; init; }
        public decimal ZonaFranca { get; init; }
    }
}
