/*
 * Shows the inputs gathered earlier in the wizard and runs the processing for them. The counts and
 * names are read from the shared `WizardState` on every get and raise no change notifications of
 * their own, so the owner must call `Refresh` after that state changes. `ProcessCommand` hands the
 * whole state to `ProcessorAdapter`, stores the result back into the state, and only on success
 * calls `OnNext`.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using ReactiveUI;
using ValmeDex.ProcesadorJson.App.Models;
using ValmeDex.ProcesadorJson.App.Services;

namespace ValmeDex.ProcesadorJson.App.ViewModels.Steps;

public class Step3ValidacionViewModel : ViewModelBase
{
    private readonly WizardState _state;
    private readonly ProcessorAdapter _adapter;
    private bool _isProcessing;
    private string _statusMessage = string.Empty;

    public Step3ValidacionViewModel(WizardState state, ProcessorAdapter adapter)
    {
        _state = state;
        _adapter = adapter;

        // The command can run only while `IsProcessing` is false, so a second run cannot start
        // until `ProcessAsync` resets the flag in its finally block.
        var canProcess = this.WhenAnyValue(x => x.IsProcessing, p => !p);
        ProcessCommand = ReactiveCommand.CreateFromTask(ProcessAsync, canProcess);
        BackCommand = ReactiveCommand.Create(() => OnBack?.Invoke());
    }

    public override string StepLabel => "Validación";

    public Action? OnBack { get; set; }
    public Action? OnNext { get; set; }

    /// <summary>
    /// These properties read `_state` directly, so the view sees new values only after `Refresh`
    /// raises their notifications.
    /// </summary>
    public int TotalProveedores => _state.Proveedores.Count;
    public int TotalJsons => _state.JsonFileCount;
    public string ProveedoresFile => _state.ProveedoresFileName;
    public string JsonSource => _state.JsonSourceDisplayName;

    public bool NoProveedores => _state.Proveedores.Count == 0;

    public bool IsProcessing
    {
        get => _isProcessing;
        private set => this.RaiseAndSetIfChanged(ref _isProcessing, value);
    }

    public string StatusMessage
    {
        get => _statusMessage;
        private set => this.RaiseAndSetIfChanged(ref _statusMessage, value);
    }

    public ReactiveCommand<Unit, Unit> ProcessCommand { get; }
    public ReactiveCommand<Unit, Unit> BackCommand { get; }

    /// <summary>
    /// Must be called whenever `WizardState` may have changed, for example when the step is shown
    /// again.
    /// </summary>
    public void Refresh()
    {
        this.RaisePropertyChanged(nameof(TotalProveedores));
        this.RaisePropertyChanged(nameof(TotalJsons));
        this.RaisePropertyChanged(nameof(ProveedoresFile));
        this.RaisePropertyChanged(nameof(JsonSource));
        this.RaisePropertyChanged(nameof(NoProveedores));
    }

    private async Task ProcessAsync()
    {
        IsProcessing = true;
        StatusMessage = "Procesando documentos...";

        try
        {
            var result = await _adapter.ProcesarAsync(_state);
            // The result is stored before `OnNext` runs, so the next step reads
            // `_state.ProcessResult` already filled.
            _state.ProcessResult = result;
            StatusMessage = string.Empty;
            OnNext?.Invoke();
        }
        catch (Exception ex)
        {
            // On failure `ProcessResult` keeps whatever it held before, `OnNext` is not called,
            // and the user stays on this step with the message.
            StatusMessage = $"Error al procesar: {ex.Message}";
        }
        finally
        {
            IsProcessing = false;
        }
    }
}
