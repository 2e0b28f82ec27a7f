using System.Reactive;
using System.Reactive.Linq;
using Microsoft.Extensions.Logging.Abstractions;
using ReactiveUI;
using ValmeDex.Modules.DteOrganizador.Services;
using ValmeDex.Modules.JsonProcessor.Models.Catalogo;
using ValmeDex.Modules.JsonProcessor.Services.Excel;
using ValmeDex.ProcesadorJson.App.Models;
using ValmeDex.ProcesadorJson.App.Services;
using ValmeDex.ProcesadorJson.App.ViewModels;
using ValmeDex.ProcesadorJson.App.ViewModels.Dialogs;
using ValmeDex.ProcesadorJson.App.ViewModels.Organizador;
using ValmeDex.ProcesadorJson.App.ViewModels.Steps;

namespace ValmeDex.Tests;

/// <summary>
/// End-to-end wizard runs through the view models, with real services and no UI.
/// </summary>
public class AppViewModelTests
{
    /// <summary>
    /// Real importers and processors with null loggers, so each test exercises the actual import
    /// and processing.
    /// </summary>
    internal static MainWindowViewModel MainWindow() => new(
        new ProcessorAdapter(NullLoggerFactory.Instance),
        new ExcelProveedorImporter(),
        new DesktopExcelClienteImporter(),
        new DteOrganizadorFacade(NullLogger<DteOrganizadorFacade>.Instance),
        new UpdateService(NullLogger<UpdateService>.Instance));

    /// <summary>
    /// Each call returns a new unique folder under the temp path. The tests never delete these
    /// folders.
    /// </summary>
    internal static string TempDir()
    {
        var dir = Path.Combine(Path.GetTempPath(), $"valmedex-{Guid.NewGuid():N}");
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>A folder holding the documents, named so that the folder keeps their order.</summary>
    internal static string JsonFolder((string Name, string Content)[] docs)
    {
        // The index prefix makes name order match array order, for example "0-ccf.json", "1-…".
        var dir = TempDir();
        for (int i = 0; i < docs.Length; i++)
            File.WriteAllText(Path.Combine(dir, $"{i}-{docs[i].Name}"), docs[i].Content);
        return dir;
    }

    /// <summary>
    /// Columns follow ExcelImporterTests.ProveedorHeaders. The first row has only an NRC. The
    /// second has a DUI and is marked as an excluded subject.
    /// </summary>
    internal static readonly object?[][] ProveedorRows =
    [
        ["Proveedor Uno", null, "12345", null, "No", "1", "2", "3", "4", null],
        ["Juan Pérez", null, null, "01234567-8", "Sí", "3", "1", "4", "2", null],
    ];

    /// <summary>
    /// Six empty rows put the headers on row 7 and the client data on row 8, the same layout as the
    /// supplier template.
    /// </summary>
    internal static string ClientesWorkbook() => ExcelImporterTests.Workbook("Clientes",
        [], [], [], [], [], [], ["Nombre", "NRC", "Tipo de operación", "Tipo de ingreso"], ["Cliente Uno", "77", "1 Gravada", "3 Otro"]);

    [Fact]
    public async Task JsonWizard_Compras_FromConfigurationToTheSavedZip()
    {
        var main = MainWindow();
        await main.Home.IrAProcesadorJsonCommand.Execute();
        var wizard = Assert.IsType<WizardViewModel>(main.CurrentPage);

        var step1 = Assert.IsType<Step1ConfigViewModel>(wizard.CurrentStep);
        step1.IsModoSoloCompras = true;
        // The month index starts at zero, so 2 with 2026 gives the "Marzo2026" expected in the zip
        // name.
        step1.SelectedMesIndex = 2;
        step1.Anio = 2026;
        Assert.Equal(["Configuración", "Proveedores", "Archivos JSON", "Validación", "Resultado"], wizard.StepLabels);
        await step1.NextCommand.Execute();

        var proveedores = Assert.IsType<StepProveedoresViewModel>(wizard.CurrentStep);
        await proveedores.ImportCommand.Execute(ExcelImporterTests.ProveedoresWorkbook(ProveedorRows));
        Assert.Equal(2, proveedores.Proveedores.Count);
        // In the grid the excluded subject loses its DUI, is ticked again, and gets the DUI back.
        var juan = proveedores.Proveedores[1];
        juan.Dui = null;
        juan.EsSujetoExcluido = true;
        // An excluded subject without a DUI flags the row. Restoring the DUI clears the flag, so
        // Next can proceed.
        Assert.True(juan.HasValidationError);
        juan.Dui = "01234567-8";
        await proveedores.NextCommand.Execute();

        var step2 = Assert.IsType<Step2JsonSourceViewModel>(wizard.CurrentStep);
        await step2.SelectFolderCommand.Execute(JsonFolder(TestDte.Compras()));
        Assert.True(step2.CanProceed);
        await step2.NextCommand.Execute();

        var step3 = Assert.IsType<Step3ValidacionViewModel>(wizard.CurrentStep);
        // 2 imported suppliers and the 5 documents returned by TestDte.Compras().
        Assert.Equal((2, 5), (step3.TotalProveedores, step3.TotalJsons));
        await step3.ProcessCommand.Execute();

        var step4 = Assert.IsType<Step4ResultadoViewModel>(wizard.CurrentStep);
        // Index 4 is the last of the five steps.
        Assert.Equal(4, wizard.CurrentStepIndex);
        Assert.True(step4.Success);
        Assert.Equal(5, step4.Resumen!.JsonsProcesados);
        Assert.Equal("Resultado-Marzo2026.zip", step4.SuggestedFileName);
        var destino = Path.Combine(TempDir(), step4.SuggestedFileName);
        await step4.SaveZipCommand.Execute(destino);
        Assert.Equal(TestDte.CsvCompras, TestDte.Csvs(File.ReadAllBytes(destino)));

        // A new session must clear the suppliers and the selected source, not only move back to
        // step 1.
        await step4.NewSessionCommand.Execute();
        Assert.IsType<Step1ConfigViewModel>(wizard.CurrentStep);
        Assert.Empty(wizard.StepProveedores.Proveedores);
        Assert.False(wizard.Step2.CanProceed);
    }

    [Fact]
    public async Task JsonWizard_Ventas_GoesThroughTheClientsStep()
    {
        var main = MainWindow();
        await main.Home.IrAProcesadorJsonCommand.Execute();
        var wizard = main.Wizard;

        wizard.Step1.IsModoSoloVentas = true;
        // Sales-only mode swaps the Proveedores step for Clientes, and the wizard still has five
        // steps.
        Assert.Equal(["Configuración", "Clientes", "Archivos JSON", "Validación", "Resultado"], wizard.StepLabels);
        await wizard.Step1.NextCommand.Execute();

        var clientes = Assert.IsType<StepClientesViewModel>(wizard.CurrentStep);
        await clientes.ImportClientesCommand.Execute(ClientesWorkbook());
        Assert.True(clientes.CanProceed);
        await clientes.NextCommand.Execute();

        var zipPath = Path.Combine(TempDir(), "ventas.zip");
        File.WriteAllBytes(zipPath, TestZip.Build(TestDte.Ventas()));
        await wizard.Step2.SelectZipCommand.Execute(zipPath);
        Assert.Equal("ventas.zip", wizard.Step2.SourceDisplayName);
        await wizard.Step2.NextCommand.Execute();
        await wizard.Step3.ProcessCommand.Execute();

        Assert.Same(wizard.Step4, wizard.CurrentStep);
        var destino = Path.Combine(TempDir(), "r.zip");
        await wizard.Step4.SaveZipCommand.Execute(destino);
        var csvs = TestDte.Csvs(File.ReadAllBytes(destino));
        Assert.Equal(TestDte.CsvVentas["ANEXO DE VENTAS CCF.csv"], csvs["ANEXO DE VENTAS CCF.csv"]);
        // Only the number of entries in the FCF output is checked here, not its content.
        Assert.Equal(2, csvs["ANEXO DE VENTAS FCF.csv"].Length);
    }

    [Fact]
    public async Task Organizador_OrganizesSavesStartsAgainAndGoesBackHome()
    {
        var main = MainWindow();
        await main.Home.IrAOrganizadorDteCommand.Execute();
        var org = Assert.IsType<OrganizadorWizardViewModel>(main.CurrentPage);

        // The zip bytes are set directly, which bypasses the file picker.
        org.Step1.ZipContent = TestZip.Build(("a.json", TestDte.Json("03", "a1", receptor: new { nrc = "77", nombre = "Cliente" })));
        await Execute(org.Step1.OrganizarCommand);

        var step2 = Assert.IsType<OrganizadorStep2ViewModel>(org.CurrentStep);
        Assert.True(step2.Result!.Success);
        Assert.Equal(1, step2.Result.Resumen.Organizados);
        var guardado = false;
        // The save callback is replaced so that no dialog opens. The test only records that the
        // command reached it.
        step2.OnGuardarZip = () => guardado = true;
        await Execute(step2.GuardarZipCommand);
        Assert.True(guardado);

        await Execute(step2.NuevaOrganizacionCommand);
        Assert.Same(org.Step1, org.CurrentStep);
        Assert.Null(org.Step1.ZipContent);

        await Execute(org.Step1.VolverCommand);
        Assert.IsType<HomeViewModel>(main.CurrentPage);
    }

    /// <summary>
    /// The commands are exposed as IReactiveCommand. The cast throws if a command has another
    /// parameter or result type.
    /// </summary>
    private static async Task Execute(IReactiveCommand command) =>
        await ((ReactiveCommand<Unit, Unit>)command).Execute();

    [Fact]
    public void AgregarProveedor_RequiresAnIdOfTheSubjectsKindAndFourCodes()
    {
        var vm = new AgregarProveedorViewModel
        {
            Nombre = "  Juan  ",
            EsSujetoExcluido = true,
            Nrc = "123",
            SelectedTipoOperacion = ProveedorCatalogos.TiposOperacion[1],
            SelectedClasificacion = ProveedorCatalogos.Clasificaciones[2],
            SelectedSector = ProveedorCatalogos.Sectores[0],
            SelectedTipoCostoGasto = ProveedorCatalogos.TiposCostoGasto[3],
        };
        // An excluded subject needs a DUI, and the NRC alone does not count.
        Assert.False(vm.IsValid);

        vm.Dui = " 01234567-8 ";
        // With the DUI set, the test still expects the row to be invalid while the sector is
        // Sectores[0].
        Assert.False(vm.IsValid);

        vm.SelectedSector = ProveedorCatalogos.Sectores[4];
        Assert.True(vm.IsValid);

        var row = vm.BuildRow();
        // The name and DUI come back trimmed. Each catalog index gives the same code, for example
        // Sectores[4] gives sector 4.
        Assert.Equal(("Juan", null, "123", "01234567-8", 1, 2, 4, 3, false),
            (row.Nombre, row.Nit, row.Nrc, row.Dui, row.TipoOperacion, row.Clasificacion, row.Sector, row.TipoCostoGasto, row.HasValidationError));
    }

    [Fact]
    public void ProveedorRow_LeavesUnsetCodesBlankInTheGrid()
    {
        var row = ProveedorRow.FromEntry(new ProveedorEntry { Nombre = "P", Nit = "1", Clasificacion = 2, TipoCostoGasto = 13 });

        // Codes that are unset show blank. Clasificación 2 shows "Gasto", and TipoCostoGasto 13
        // shows as "13".
        Assert.Equal(("", "Gasto", "", "13"), (row.TipoOperacionDesc, row.ClasificacionDesc, row.SectorDesc, row.TipoCostoGastoDesc));
    }

    [Fact]
    public async Task Step2_ASourceThatIsNotAZipOrHasNoJsonLeavesNextDisabled()
    {
        var state = new WizardState();
        var step2 = new Step2JsonSourceViewModel(state, new JsonSourceBuilder());
        var noZip = Path.Combine(TempDir(), "falso.zip");
        File.WriteAllText(noZip, "no es un zip");

        await step2.SelectZipCommand.Execute(noZip);
        Assert.Equal("El archivo seleccionado no es un ZIP válido.", step2.StatusMessage);
        // CanExecute is an observable, and FirstAsync reads its current value.
        Assert.False(await step2.NextCommand.CanExecute.FirstAsync());

        await step2.SelectFolderCommand.Execute(TempDir());
        Assert.Equal("La fuente seleccionada no contiene archivos JSON.", step2.StatusMessage);
        Assert.False(step2.CanProceed);
        // A rejected source must leave no zip content in the shared state.
        Assert.Null(state.ZipContent);
    }
}
