/*
 * Imports the client configuration spreadsheet into the shared `WizardState` and enables the next
 * wizard step only after a successful import. A successful import fills `_state.Clientes` and
 * builds `_state.Cliente` from the contributor data already in the state, not from the imported
 * rows. Each import starts by wiping earlier clients. `ClearClientes` returns everything to the
 * initial state, including the first tab. Computed properties such as `HasClientes` and the
 * contributor fields are raised by hand after each change.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Reactive;
using System.Threading.Tasks;
using ReactiveUI;
using ValmeDex.ProcesadorJson.App.Models;
using ValmeDex.ProcesadorJson.App.Services;

namespace ValmeDex.ProcesadorJson.App.ViewModels.Steps;

public class StepClientesViewModel : ViewModelBase
{
    private readonly WizardState _state;
    private readonly DesktopExcelClienteImporter _clienteImporter;
    private bool _isLoadingClientes;
    private bool _hasClientesErrors;
    private bool _clientesCargados;
    private bool _canProceed;
    private int _selectedTabIndex;
    private string _clientesStatusMessage = string.Empty;

    public const string ClientesTemplateUrl =
        "https://files.example/publicaccess/templates/Plantilla-Importacion-Clientes-ValmeDex-v1.0.xlsx";

    /// <summary>
    /// Refilled from the importer's errors on each import and emptied by `ClearClientes`.
    /// </summary>
    public ObservableCollection<string> ClientesErrors { get; } = [];

    public StepClientesViewModel(WizardState state, DesktopExcelClienteImporter clienteImporter)
    {
        _state = state;
        _clienteImporter = clienteImporter;

        ImportClientesCommand = ReactiveCommand.CreateFromTask<string>(ImportClientesAsync);
        ClearClientesCommand = ReactiveCommand.Create(ClearClientes);

        // Next follows `CanProceed`, which is set only at the end of an import or by
        // `ClearClientes`.
        NextCommand = ReactiveCommand.Create(
            () => OnNext?.Invoke(),
            this.WhenAnyValue(x => x.CanProceed));
        BackCommand = ReactiveCommand.Create(() => OnBack?.Invoke());
    }

    public override string StepLabel => "Clientes";
    public Action? OnNext { get; set; }
    public Action? OnBack { get; set; }

    /// <summary>
    /// This is the shared state collection itself, so rows added or cleared there reach the view
    /// through the collection's own notifications.
    /// </summary>
    public ObservableCollection<ClienteRow> Clientes => _state.Clientes;

    /// <summary>
    /// Computed from the state, so it is raised explicitly after every change to the list.
    /// </summary>
    public bool HasClientes => _state.Clientes.Count > 0;

    public bool IsLoadingClientes
    {
        get => _isLoadingClientes;
        private set => this.RaiseAndSetIfChanged(ref _isLoadingClientes, value);
    }

    public string ClientesStatusMessage
    {
        get => _clientesStatusMessage;
        private set => this.RaiseAndSetIfChanged(ref _clientesStatusMessage, value);
    }

    public bool HasClientesErrors
    {
        get => _hasClientesErrors;
        private set => this.RaiseAndSetIfChanged(ref _hasClientesErrors, value);
    }

    public bool ClientesCargados
    {
        get => _clientesCargados;
        private set => this.RaiseAndSetIfChanged(ref _clientesCargados, value);
    }

    public bool CanProceed
    {
        get => _canProceed;
        private set => this.RaiseAndSetIfChanged(ref _canProceed, value);
    }

    public int SelectedTabIndex
    {
        get => _selectedTabIndex;
        set => this.RaiseAndSetIfChanged(ref _selectedTabIndex, value);
    }

    /// <summary>
    /// Read from `_state.Contribuyente` on each get. The three contributor properties are raised
    /// after a successful import and after a clear.
    /// </summary>
    public string ClienteNit => _state.Contribuyente.Nit;
    public string ClienteNrc => _state.Contribuyente.Nrc ?? string.Empty;
    public string ClienteNombre => _state.Contribuyente.Nombre;

    public ReactiveCommand<string, Unit> ImportClientesCommand { get; }
    public ReactiveCommand<Unit, Unit> ClearClientesCommand { get; }
    public ReactiveCommand<Unit, Unit> NextCommand { get; }
    public ReactiveCommand<Unit, Unit> BackCommand { get; }

    /// <summary>
    /// All earlier client data is cleared before awaiting the importer, so a failed import or an
    /// exception leaves no rows from a previous file.
    /// </summary>
    private async Task ImportClientesAsync(string filePath)
    {
        IsLoadingClientes = true;
        ClientesStatusMessage = "Importando configuración de clientes...";
        ClientesErrors.Clear();
        _state.Cliente = null;
        _state.Clientes.Clear();
        this.RaisePropertyChanged(nameof(HasClientes));

        try
        {
            var result = await _clienteImporter.ImportAsync(filePath);

            foreach (var error in result.Errors)
            {
                ClientesErrors.Add(error);
            }

            // The file name is recorded whenever the importer returns, even when `result.Success`
            // is false.
            _state.ClientesFileName = Path.GetFileName(filePath);
            HasClientesErrors = result.HasErrors;
            // Errors and success are set independently, so a successful import can still show an
            // error list.
            ClientesCargados = result.Success;

            // A success with zero rows still counts as loaded and enables Next, and the status
            // message then says the file had no clients.
            if (result.Success)
            {
                foreach (var row in result.ClienteRows)
                {
                    _state.Clientes.Add(row);
                }

                // Both `TipoOperacion` and `TipoIngreso` start at 0, and the company data is
                // copied from the contributor.
                _state.Cliente = new ClienteInfo
                {
                    EmpresaNit = _state.Contribuyente.Nit,
                    EmpresaNombre = _state.Contribuyente.Nombre,
                    EmpresaNrc = _state.Contribuyente.Nrc,
                    TipoOperacion = 0,
                    TipoIngreso = 0,
                };

                this.RaisePropertyChanged(nameof(ClienteNit));
                this.RaisePropertyChanged(nameof(ClienteNrc));
                this.RaisePropertyChanged(nameof(ClienteNombre));

                ClientesStatusMessage = _state.Clientes.Count > 0
                    ? $"Ventas habilitadas — {_state.Clientes.Count} cliente(s) cargado(s)"
                    : $"Ventas habilitadas — sin clientes registrados en el archivo.";
                this.RaisePropertyChanged(nameof(HasClientes));
                // Switches to the second tab so the loaded clients are shown.
                SelectedTabIndex = 1;
            }
            else
            {
                _state.Cliente = null;
                ClientesStatusMessage = result.HasErrors
                    ? $"{result.Errors.Count} error(es) al importar clientes."
                    : "No se pudo cargar el archivo de clientes.";
            }

            // Copies the field assigned just above from `result.Success`.
            CanProceed = _clientesCargados;
        }
        catch (Exception ex)
        {
            // The state was already cleared at the start of the import, and the file name from the
            // previous import is kept.
            HasClientesErrors = true;
            ClientesStatusMessage = $"Error al importar: {ex.Message}";
            ClientesCargados = false;
            CanProceed = false;
        }
        finally
        {
            IsLoadingClientes = false;
        }
    }

    /// <summary>
    /// Resets the state, the view flags and the tab, then raises the computed properties that read
    /// the state.
    /// </summary>
    private void ClearClientes()
    {
        _state.Cliente = null;
        _state.Clientes.Clear();
        _state.ClientesFileName = string.Empty;
        ClientesErrors.Clear();
        ClientesStatusMessage = string.Empty;
        HasClientesErrors = false;
        ClientesCargados = false;
        CanProceed = false;
        SelectedTabIndex = 0;
        this.RaisePropertyChanged(nameof(HasClientes));
        this.RaisePropertyChanged(nameof(ClienteNit));
        this.RaisePropertyChanged(nameof(ClienteNrc));
        this.RaisePropertyChanged(nameof(ClienteNombre));
    }
}
