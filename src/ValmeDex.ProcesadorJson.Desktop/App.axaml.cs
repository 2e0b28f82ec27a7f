using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Microsoft.Extensions.Logging;
using ValmeDex.Modules.DteOrganizador.Services;
using ValmeDex.Modules.JsonProcessor.Services.Excel;
using ValmeDex.ProcesadorJson.App.Services;
using ValmeDex.ProcesadorJson.App.ViewModels;

namespace ValmeDex.ProcesadorJson.Desktop;

public partial class App : Application
{
    public override void Initialize() => AvaloniaXamlLoader.Load(this);

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            desktop.MainWindow = CreateMainWindow();

        base.OnFrameworkInitializationCompleted();
    }

    /// <summary>
    /// Creates the services and the main window with its view model.
    /// </summary>
    public static MainWindow CreateMainWindow()
    {
        var loggerFactory = LoggerFactory.Create(_ => { });

        var viewModel = new MainWindowViewModel(
            new ProcessorAdapter(loggerFactory),
            new ExcelProveedorImporter(),
            new DesktopExcelClienteImporter(),
            new DteOrganizadorFacade(loggerFactory.CreateLogger<DteOrganizadorFacade>()),
            new UpdateService(loggerFactory.CreateLogger<UpdateService>()));

        return new MainWindow(viewModel);
    }
}
