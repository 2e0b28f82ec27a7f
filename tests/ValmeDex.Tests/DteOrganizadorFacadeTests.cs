using Microsoft.Extensions.Logging.Abstractions;
using ValmeDex.Modules.DteOrganizador.Models;
using ValmeDex.Modules.DteOrganizador.Services;

namespace ValmeDex.Tests;

public class DteOrganizadorFacadeTests
{
    /// <summary>
    /// Builds a minimal DTE with only identification, issuer and receiver. The default issuer has
    /// NRC 111.
    /// </summary>
    private static string Dte(string tipo, string fecha, string receptor, string emisor = "\"nrc\":\"111\",\"nit\":\"0614-1\",\"nombre\":\"Proveedor Uno\"") =>
        $"{{\"identificacion\":{{\"tipoDte\":\"{tipo}\",\"fecEmi\":\"{fecha}\"}},\"emisor\":{{{emisor}}},\"receptor\":{{{receptor}}}}}";

    /// <summary>
    /// The test cases are a nested path, a NIT-only receiver, the same NRC under another name,
    /// unknown type 99, broken JSON, macOS metadata, a folder entry and a non-JSON file.
    /// </summary>
    private static readonly byte[] Zip = TestZip.Build(
        ("in/a.json", Dte("03", "2026-01-15", "\"nrc\":\"500\",\"nombre\":\"Cliente A\"")),
        ("b.json", Dte("01", "2026-02-03", "\"nit\":\"06141234\",\"nombre\":\"Cliente B\"", "\"nit\":\"0999\",\"nombre\":\"Emisor Dos\"")),
        ("c.json", Dte("03", "2026-02-10", "\"nrc\":\"500\",\"nombre\":\"Otro nombre\"")),
        ("d.json", Dte("99", "2026-01-20", "\"nrc\":\"500\",\"nombre\":\"Cliente A\"")),
        ("invalid.json", "{not json"),
        ("__MACOSX/._a.json", "junk"),
        ("carpeta/", ""),
        ("notas.txt", "texto"));

    private static OrganizadorResult Organizar(byte[] zip, ModoOrganizacion modo)
    {
        var facade = new DteOrganizadorFacade(NullLogger<DteOrganizadorFacade>.Instance);
        return facade.Organizar(zip, new OrganizadorOptions { ModoOrganizacion = modo });
    }

    [Fact]
    public void Organizar_PorReceptor_SortsByPartyMonthAndType()
    {
        var progress = new List<int>();
        var result = new DteOrganizadorFacade(NullLogger<DteOrganizadorFacade>.Instance)
            .Organizar(Zip, new OrganizadorOptions(), progress.Add);

        Assert.True(result.Success);
        // Type 03 maps to CCF, 01 to FCF, and unknown 99 to DTE-99. The "in/" folder of a.json is
        // dropped, and c.json is filed under the "Cliente A" name.
        Assert.Equal(
            new[]
            {
                "NIT 06141234 - Cliente B/2026-02/FCF/b.json",
                "NRC 500 - Cliente A/2026-01/CCF/a.json",
                "NRC 500 - Cliente A/2026-01/DTE-99/d.json",
                "NRC 500 - Cliente A/2026-02/CCF/c.json",
                "Sin clasificar/invalid.json",
            },
            TestZip.Read(result.ZipContent!).Keys.Order());
        // 5 counts the four DTEs plus the broken JSON. The metadata, folder and .txt entries are
        // not counted.
        Assert.Equal((5, 4, 1), (result.Resumen.TotalArchivos, result.Resumen.Organizados, result.Resumen.SinClasificar));
        Assert.Equal(new[] { "NIT 06141234 - Cliente B", "NRC 500 - Cliente A" }, result.Resumen.EntidadesEncontradas);
        Assert.Empty(result.Errores);
        // Progress is reported once per counted file, with a running count from 1 to 5.
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, progress);
    }

    [Fact]
    public void Organizar_PorEmisor_UsesTheIssuer()
    {
        var result = Organizar(Zip, ModoOrganizacion.PorEmisor);

        var paths = TestZip.Read(result.ZipContent!).Keys;
        Assert.Contains("NRC 111 - Proveedor Uno/2026-01/CCF/a.json", paths);
        Assert.Contains("NIT 0999 - Emisor Dos/2026-02/FCF/b.json", paths);
        Assert.Equal(new[] { "NIT 0999 - Emisor Dos", "NRC 111 - Proveedor Uno" }, result.Resumen.EntidadesEncontradas);
    }

    [Fact]
    public void Organizar_InputThatIsNotAZip_Fails()
    {
        // Input that is not a zip gives one error, no zip content and Success false.
        var result = Organizar("no es un zip"u8.ToArray(), ModoOrganizacion.PorReceptor);

        Assert.False(result.Success);
        Assert.Null(result.ZipContent);
        Assert.StartsWith("Error al procesar el ZIP:", Assert.Single(result.Errores));
    }
}
