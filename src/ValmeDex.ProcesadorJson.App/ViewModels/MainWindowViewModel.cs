/*
 * Builds the app's three pages once and switches among them through CurrentPage. Home is shown
 * first, its callbacks open the JSON wizard or the DTE organiser, and the organiser's OnVolver
 * returns to Home. It also listens for UpdateService's UpdateAvailable event to show the banner,
 * and starts one update check without awaiting it.
 */
using System.Reactive;
using ReactiveUI;
using ValmeDex.Modules.DteOrganizador.Contracts;
using ValmeDex.Modules.JsonProcessor.Services.Excel;
using ValmeDex.ProcesadorJson.App.Services;
using ValmeDex.ProcesadorJson.App.ViewModels.Organizador;

namespace ValmeDex.ProcesadorJson.App.ViewModels;

/// <summary>
/// The main window: shows Home first, opens either tool from it, and shows the update banner
/// when UpdateService finds a new version.
/// </summary>
public class MainWindowViewModel : ViewModelBase
{
    private readonly UpdateService _updateService;
    private ViewModelBase _currentPage;
    private bool _showUpdateBanner;
    private string _updateVersion = string.Empty;

    public MainWindowViewModel(
        ProcessorAdapter processorAdapter,
        ExcelProveedorImporter proveedorImporter,
        DesktopExcelClienteImporter clienteImporter,
        IDteOrganizadorFacade organizadorFacade,
        UpdateService updateService)
    {
        _updateService = updateService;

        // The same wizard instance is shown each time it is opened from Home, so its steps and
        // state persist between visits.
        Wizard = new WizardViewModel(processorAdapter, proveedorImporter, clienteImporter);
        Organizador = new OrganizadorWizardViewModel(
            new OrganizadorStep1ViewModel(organizadorFacade),
            new OrganizadorStep2ViewModel())
        {
            OnVolver = ShowHome
        };
        Home = new HomeViewModel
        {
            OnIrAProcesadorJson = () => CurrentPage = Wizard,
            OnIrAOrganizadorDte = () => CurrentPage = Organizador
        };
        _currentPage = Home;

        ApplyUpdateCommand = ReactiveCommand.Create(_updateService.ApplyPendingUpdate);
        DismissUpdateCommand = ReactiveCommand.Create(() => { ShowUpdateBanner = false; });

        // The handler is attached before the check starts, so an update found right away still
        // shows the banner.
        _updateService.UpdateAvailable += version =>
        {
            UpdateVersion = version;
            ShowUpdateBanner = true;
        };
        // The task is discarded, so the constructor returns at once and an exception from the
        // check is not observed here.
        _ = _updateService.CheckAndNotifyAsync();
    }

    public HomeViewModel Home { get; }
    public WizardViewModel Wizard { get; }
    public OrganizadorWizardViewModel Organizador { get; }

    public ViewModelBase CurrentPage
    {
        get => _currentPage;
        // The private setter means only the Home and organiser callbacks built above change the
        // page.
        private set => this.RaiseAndSetIfChanged(ref _currentPage, value);
    }

    public bool ShowUpdateBanner
    {
        get => _showUpdateBanner;
        private set => this.RaiseAndSetIfChanged(ref _showUpdateBanner, value);
    }

    public string UpdateVersion
    {
        get => _updateVersion;
        private set => this.RaiseAndSetIfChanged(ref _updateVersion, value);
    }

    public ReactiveCommand<Unit, Unit> ApplyUpdateCommand { get; }
    public ReactiveCommand<Unit, Unit> DismissUpdateCommand { get; }

    private void ShowHome() => CurrentPage = Home;
}
