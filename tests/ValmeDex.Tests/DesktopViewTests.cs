using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.VisualTree;
using ValmeDex.ProcesadorJson.App.Models;
using ValmeDex.ProcesadorJson.App.ViewModels;
using ValmeDex.ProcesadorJson.App.ViewModels.Dialogs;
using ValmeDex.ProcesadorJson.Desktop;
using ValmeDex.ProcesadorJson.Desktop.Views.Dialogs;
using ValmeDex.ProcesadorJson.Desktop.Views.Home;
using ValmeDex.ProcesadorJson.Desktop.Views.Organizador;
using ValmeDex.ProcesadorJson.Desktop.Views.Shared;
using ValmeDex.ProcesadorJson.Desktop.Views.Steps;

[assembly: AvaloniaTestApplication(typeof(ValmeDex.Tests.DesktopViewTests))]

namespace ValmeDex.Tests;

/// <summary>
/// Headless UI tests. The assembly attribute uses BuildAvaloniaApp from this class as the test
/// application.
/// </summary>
public class DesktopViewTests
{
    /// <summary>The program's own AppBuilder, on the headless platform with Skia.</summary>
    public static AppBuilder BuildAvaloniaApp() =>
        Program.BuildAvaloniaApp().UseSkia().UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false });

    private static (MainWindow, MainWindowViewModel) Open()
    {
        // The window must be shown for layout and the visual tree to exist.
        var window = App.CreateMainWindow();
        window.Show();
        return (window, (MainWindowViewModel)window.DataContext!);
    }

    /// <summary>The one view of type T in the window, after the pending layout and bindings ran.</summary>
    private static T View<T>(Window window) where T : Control
    {
        // Queued dispatcher work runs first, so bindings and the template for the current step are
        // applied before the tree is read.
        Dispatcher.UIThread.RunJobs();
        window.UpdateLayout();
        // Fails if the old step view is still present or the new one is missing.
        return Assert.Single(window.GetVisualDescendants().OfType<T>());
    }

    private static List<string?> Texts(Visual view) =>
        view.GetVisualDescendants().OfType<TextBlock>().Select(t => t.Text).ToList();

    /// <summary>Runs a button as a click does: its Click handlers, then its bound command.</summary>
    private static void Click(Button button)
    {
        // Raising Click runs only the Click handlers. The bound command is run explicitly, as a
        // real click would run it.
        button.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        if (button.Command?.CanExecute(button.CommandParameter) == true)
            button.Command.Execute(button.CommandParameter);
    }

    private static void Click(Visual view, string content) =>
        Click(view.GetVisualDescendants().OfType<Button>().Single(b => Equals(b.Content, content)));

    [AvaloniaFact]
    public async Task JsonWizard_OpensEveryStepViewWithItsContent()
    {
        var (window, vm) = Open();
        Assert.Contains("Bienvenido a ValmeDex", Texts(View<HomeView>(window)));

        // The first button on the home view opens the JSON wizard. The last one opens the
        // organizer.
        Click(View<HomeView>(window).GetVisualDescendants().OfType<Button>().First());
        Assert.Contains("Paso 1: Configuración de procesamiento", Texts(View<Step1ConfigView>(window)));
        Assert.Equal(["● 1. Configuración", "○ 2. Proveedores", "○ 3. Archivos JSON", "○ 4. Validación", "○ 5. Resultado"],
            Texts(View<WizardProgressBar>(window)));
        Click(View<Step1ConfigView>(window), "Siguiente →");

        var proveedores = View<StepProveedoresView>(window);
        await vm.Wizard.StepProveedores.ImportCommand.Execute(ExcelImporterTests.ProveedoresWorkbook(AppViewModelTests.ProveedorRows));
        // Called again only to flush layout, so the imported rows are realized as DataGridRows.
        View<StepProveedoresView>(window);
        Assert.Equal(2, proveedores.GetVisualDescendants().OfType<DataGridRow>().Count());

        Click(proveedores.FindControl<Button>("AgregarProveedorButton")!);
        // Lets the async click handler open the dialog.
        Dispatcher.UIThread.RunJobs();
        // The dialog is shown with the main window as its owner, so it appears in OwnedWindows.
        var dialog = Assert.IsType<AgregarProveedorDialog>(Assert.Single(window.OwnedWindows));
        Assert.Contains("Es Sujeto Excluido", Texts(dialog));
        var nuevo = (AgregarProveedorViewModel)dialog.DataContext!;
        (nuevo.Nombre, nuevo.Nit) = ("Manual", "0614-7");
        (nuevo.SelectedTipoOperacion, nuevo.SelectedClasificacion, nuevo.SelectedSector, nuevo.SelectedTipoCostoGasto) =
            (ProveedorCatalogos.TiposOperacion[1], ProveedorCatalogos.Clasificaciones[1], ProveedorCatalogos.Sectores[1], ProveedorCatalogos.TiposCostoGasto[1]);
        Click(dialog.FindControl<Button>("AgregarButton")!);
        View<StepProveedoresView>(window);
        Assert.Equal(3, proveedores.GetVisualDescendants().OfType<DataGridRow>().Count());
        Click(proveedores, "Siguiente →");

        Assert.Contains("Paso 3: Seleccionar Archivos JSON", Texts(View<Step2JsonSourceView>(window)));
        await vm.Wizard.Step2.SelectFolderCommand.Execute(AppViewModelTests.JsonFolder(TestDte.Compras()));
        Click(View<Step2JsonSourceView>(window), "Siguiente →");

        var step3 = Texts(View<Step3ValidacionView>(window));
        Assert.Contains("Paso 4: Confirmacion y Procesamiento", step3);
        // 3 suppliers, the 2 imported plus the 1 added through the dialog.
        Assert.Contains("3", step3);
        await vm.Wizard.Step3.ProcessCommand.Execute();

        var step4 = View<Step4ResultadoView>(window);
        Assert.Equal(5, Texts(step4).Count(t => t == "Procesado"));
        // The "0-" prefix comes from AppViewModelTests.JsonFolder.
        Assert.Contains("0-ccf.json", Texts(step4));
        Assert.True(step4.FindControl<Button>("DownloadButton")!.IsVisible);

        Click(step4, "Nueva Sesion");
        vm.Wizard.Step1.IsModoSoloVentas = true;
        Click(View<Step1ConfigView>(window), "Siguiente →");
        Assert.Contains("Catálogo de Clientes (Ventas)", Texts(View<StepClientesView>(window)));
    }

    [AvaloniaFact]
    public async Task Organizador_OpensBothViewsAndGoesBackHome()
    {
        var (window, vm) = Open();

        Click(View<HomeView>(window).GetVisualDescendants().OfType<Button>().Last());
        Assert.Contains("Separador Json: Seleccionar ZIP", Texts(View<OrganizadorStep1View>(window)));
        vm.Organizador.Step1.ZipContent = TestZip.Build(("a.json", TestDte.Json("03", "a1", receptor: new { nrc = "77", nombre = "Cliente" })));
        vm.Organizador.Step1.ZipFileName = "dtes.zip";
        Assert.Contains("dtes.zip", Texts(View<OrganizadorStep1View>(window)));
        // The cast is needed because the command is exposed as IReactiveCommand.
        await ((ReactiveUI.ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit>)vm.Organizador.Step1.OrganizarCommand).Execute();

        var step2 = Texts(View<OrganizadorStep2View>(window));
        Assert.Contains("NRC 77 - Cliente", step2);
        Assert.Contains("✓ DTEs organizados. Guarda el ZIP con las carpetas.", step2);

        Click(View<OrganizadorStep2View>(window), "Nueva organización");
        Click(View<OrganizadorStep1View>(window), "← Volver");
        View<HomeView>(window);
    }
}
