/*
 * Holds the supplier list in `WizardState.Proveedores`. Rows can come from a spreadsheet import
 * through `ExcelProveedorImporter`, from `AddProveedor`, or be removed by
 * `DeleteProveedorCommand`. Editing is handed to the `OnEditProveedor` callback. After every
 * change `UpdateCanProceed` recomputes whether Next is enabled, and that depends only on the list
 * being non-empty, so import warnings do not block the step. The selected tab moves to the list
 * when rows exist and back to the first tab when the list becomes empty.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using ReactiveUI;
using ValmeDex.Modules.JsonProcessor.Services.Excel;
using ValmeDex.ProcesadorJson.App.Models;
using ValmeDex.ProcesadorJson.App.Services;

namespace ValmeDex.ProcesadorJson.App.ViewModels.Steps;

public class StepProveedoresViewModel : ViewModelBase
{
    private readonly WizardState _state;
    private readonly ExcelProveedorImporter _proveedorImporter;
    private bool _isLoading;
    private bool _hasErrors;
    private bool _canProceed;
    private bool _showAllProveedorColumns;
    private int _selectedTabIndex;
    private string _statusMessage = string.Empty;

    public const string ProveedoresTemplateUrl =
        "https://files.example/publicaccess/templates/Plantilla-Importacion-Proveedores-ValmeDex-v1.0.xlsx";

    /// <summary>
    /// The view's copy of the errors. A separate list copy is stored in `_state.ImportErrors`.
    /// </summary>
    public ObservableCollection<string> ImportErrors { get; } = [];

    public StepProveedoresViewModel(WizardState state, ExcelProveedorImporter proveedorImporter)
    {
        _state = state;
        _proveedorImporter = proveedorImporter;

        ImportCommand = ReactiveCommand.CreateFromTask<string>(ImportAsync);
        ClearCommand = ReactiveCommand.Create(Clear);
        NextCommand = ReactiveCommand.Create(
            () => OnNext?.Invoke(),
            this.WhenAnyValue(x => x.CanProceed));
        BackCommand = ReactiveCommand.Create(() => OnBack?.Invoke());

        ToggleProveedorColumnsCommand = ReactiveCommand.Create(() =>
        {
            ShowAllProveedorColumns = !ShowAllProveedorColumns;
        });

        // If the row is not in the list, nothing is removed, but `CanProceed` and `HasProveedores`
        // are still refreshed. Removing the last row returns the view to the first tab.
        DeleteProveedorCommand = ReactiveCommand.Create<ProveedorRow>(row =>
        {
            _state.Proveedores.Remove(row);
            UpdateCanProceed();
            this.RaisePropertyChanged(nameof(HasProveedores));
            if (_state.Proveedores.Count == 0)
            {
                SelectedTabIndex = 0;
            }
        });

        // Does not touch the list. Any change comes back through the owner, for example through
        // `AddProveedor`.
        EditProveedorCommand = ReactiveCommand.Create<ProveedorRow>(row =>
        {
            OnEditProveedor?.Invoke(row);
        });
    }

    public override string StepLabel => "Proveedores";
    public Action? OnNext { get; set; }
    public Action? OnBack { get; set; }
    public Action<ProveedorRow>? OnEditProveedor { get; set; }

    public ObservableCollection<ProveedorRow> Proveedores => _state.Proveedores;

    public bool HasProveedores => _state.Proveedores.Count > 0;

    public bool IsLoading
    {
        get => _isLoading;
        private set => this.RaiseAndSetIfChanged(ref _isLoading, value);
    }

    public string StatusMessage
    {
        get => _statusMessage;
        private set => this.RaiseAndSetIfChanged(ref _statusMessage, value);
    }

    public bool HasErrors
    {
        get => _hasErrors;
        private set => this.RaiseAndSetIfChanged(ref _hasErrors, value);
    }

    public bool CanProceed
    {
        get => _canProceed;
        private set => this.RaiseAndSetIfChanged(ref _canProceed, value);
    }

    public bool ShowAllProveedorColumns
    {
        get => _showAllProveedorColumns;
        set => this.RaiseAndSetIfChanged(ref _showAllProveedorColumns, value);
    }

    public int SelectedTabIndex
    {
        get => _selectedTabIndex;
        set => this.RaiseAndSetIfChanged(ref _selectedTabIndex, value);
    }

    public ReactiveCommand<string, Unit> ImportCommand { get; }
    public ReactiveCommand<Unit, Unit> ClearCommand { get; }
    public ReactiveCommand<Unit, Unit> NextCommand { get; }
    public ReactiveCommand<Unit, Unit> BackCommand { get; }
    public ReactiveCommand<Unit, Unit> ToggleProveedorColumnsCommand { get; }
    public ReactiveCommand<ProveedorRow, Unit> DeleteProveedorCommand { get; }
    public ReactiveCommand<ProveedorRow, Unit> EditProveedorCommand { get; }

    /// <summary>
    /// Appends the row without checking for duplicates and enables Next, because the list is then
    /// non-empty.
    /// </summary>
    public void AddProveedor(ProveedorRow row)
    {
        _state.Proveedores.Add(row);
        UpdateCanProceed();
        this.RaisePropertyChanged(nameof(HasProveedores));
    }

    /// <summary>
    /// The list is cleared before awaiting the importer, so the rows from an earlier file never mix
    /// with the new ones.
    /// </summary>
    private async Task ImportAsync(string filePath)
    {
        IsLoading = true;
        StatusMessage = "Importando proveedores...";
        ImportErrors.Clear();
        _state.Proveedores.Clear();

        try
        {
            var result = await _proveedorImporter.ImportAsync(filePath);

            foreach (var row in result.Entries)
            {
                // Each entry keeps its source row number, so rows can be traced back to the
                // spreadsheet line.
                _state.Proveedores.Add(ProveedorRow.FromEntry(row.Entry, row.SourceRow));
            }

            foreach (var error in result.Errors)
            {
                ImportErrors.Add(error);
            }

            _state.ProveedoresFileName = Path.GetFileName(filePath);
            // `ToList` stores a snapshot in the state, separate from the result's own collection.
            _state.ImportErrors = result.Errors.ToList();
            HasErrors = result.HasErrors;
            // With 12 entries and 2 errors this reads "12 proveedor(es) cargado(s) — 2
            // advertencia(s)". Without errors it ends with a period.
            StatusMessage = $"{result.Entries.Count} proveedor(es) cargado(s)" +
                (result.HasErrors ? $" — {result.Errors.Count} advertencia(s)" : ".");
            UpdateCanProceed();
            this.RaisePropertyChanged(nameof(HasProveedores));
            // When the import yields no rows, the selected tab is left unchanged.
            if (_state.Proveedores.Count > 0)
            {
                SelectedTabIndex = 1;
            }
        }
        catch (Exception ex)
        {
            HasErrors = true;
            StatusMessage = $"Error al importar: {ex.Message}";
            // After an exception the list is already empty, so this disables Next and the view
            // returns to the import tab.
            UpdateCanProceed();
            this.RaisePropertyChanged(nameof(HasProveedores));
            SelectedTabIndex = 0;
        }
        finally
        {
            IsLoading = false;
        }
    }

    private void Clear()
    {
        _state.Proveedores.Clear();
        _state.ProveedoresFileName = string.Empty;
        // The state's error list is cleared in place, not replaced.
        _state.ImportErrors.Clear();
        ImportErrors.Clear();
        StatusMessage = string.Empty;
        HasErrors = false;
        UpdateCanProceed();
        SelectedTabIndex = 0;
        this.RaisePropertyChanged(nameof(HasProveedores));
    }

    /// <summary>
    /// The only rule for moving on is having at least one supplier, no matter where the rows came
    /// from.
    /// </summary>
    private void UpdateCanProceed()
    {
        CanProceed = _state.Proveedores.Count > 0;
    }
}
