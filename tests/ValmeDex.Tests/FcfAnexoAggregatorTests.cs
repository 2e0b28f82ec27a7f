using System.Globalization;
using ValmeDex.Modules.JsonProcessor.Catalogs;
using ValmeDex.Modules.JsonProcessor.Services;

namespace ValmeDex.Tests;

public class FcfAnexoAggregatorTests
{
    [Fact]
    public void Agregar_GivesOneLinePerDayAndType()
    {
        // Rows with the same day and type fold into one line. The "corta" row has too few fields
        // and gives no line.
        string[] detalle =
        [
            "2026-03-05\t01\tU1\t10:00:00\t1\t2\t3\t0\t0\t0",
            "2026-03-05\t01\tU2\t09:00:00\t1.5\t0\t10\t0\t0\t0",
            "2026-03-05\t11\tU3\t08:00:00\t0\t0\t0\t100\t0\t0",
            "2026-03-04\t01\tU4\t12:00:00\t0\t0\t50\t0\t0\t0",
            "corta\t01",
        ];

        var lineas = FcfAnexoAggregator.Agregar(detalle, new InMemoryClienteCatalog([], 2, 5));

        // U2 comes first because its time is earlier. The line sums 2.50 = 1 + 1.5 and 17.50 =
        // 2.50 + 2.00 + 13.00.
        Assert.Equal(
        [
            "04/03/2026;4;01;N/A;N/A;N/A;N/A;U4;U4;;0.00;0.00;0.00;50.00;0.00;0.00;0.00;0.00;0.00;50.00;2;5;2",
            "05/03/2026;4;01;N/A;N/A;N/A;N/A;U2;U1;;2.50;0.00;2.00;13.00;0.00;0.00;0.00;0.00;0.00;17.50;2;5;2",
            "05/03/2026;4;11;N/A;N/A;N/A;N/A;U3;U3;;0.00;0.00;0.00;0.00;100.00;0.00;0.00;0.00;0.00;100.00;2;5;2",
        ], lineas);

        var culture = CultureInfo.CurrentCulture;
        // de-DE writes a decimal comma, so matching lines show the output does not follow the
        // current culture.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try { Assert.Equal(lineas, FcfAnexoAggregator.Agregar(detalle, new InMemoryClienteCatalog([], 2, 5))); }
        finally { CultureInfo.CurrentCulture = culture; }
    }
}
