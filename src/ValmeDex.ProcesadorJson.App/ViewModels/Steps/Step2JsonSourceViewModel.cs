/*
 * Loads DTE JSONs from a chosen ZIP or folder through JsonSourceBuilder, which returns the ZIP
 * bytes and a JSON count, and stores them in the shared WizardState for the later steps. LoadAsync
 * clears the previous source and runs the build. Only when the count is non-zero does it fill the
 * state and enable Next through CanProceed. IsLoading and StatusMessage report progress and errors
 * to the view.
 */
using System;
using System.IO;
using System.Reactive;
using System.Threading.Tasks;
using ReactiveUI;
using ValmeDex.ProcesadorJson.App.Models;
using ValmeDex.ProcesadorJson.App.Services;

namespace ValmeDex.ProcesadorJson.App.ViewModels.Steps;

/// <summary>
/// Loads the DTE JSONs from a ZIP or a folder into WizardState as ZIP bytes. Next is enabled once
/// a source holding JSON files is loaded.
/// </summary>
public class Step2JsonSourceViewModel : ViewModelBase
{
    private readonly WizardState _state;
    private readonly JsonSourceBuilder _builder;
    /// <summary>
    /// IsZipMode only selects what the view shows; nothing in this class reads it.
    /// </summary>
    private bool _isZipMode = true;
    private bool _canProceed;
    private bool _isLoading;
    private string _sourceDisplayName = string.Empty;
    private string _statusMessage = string.Empty;

    public Step2JsonSourceViewModel(WizardState state, JsonSourceBuilder builder)
    {
        _state = state;
        _builder = builder;

        // The parameter is the path the view picked or had dropped on it.
        SelectZipCommand = ReactiveCommand.CreateFromTask<string>(path =>
            LoadAsync(() => _builder.BuildFromZipAsync(path), Path.GetFileName(path)));
        // TrimEndingDirectorySeparator drops a trailing separator first, so a folder path ending
        // in "\enero\" shows "enero" rather than an empty name.
        SelectFolderCommand = ReactiveCommand.CreateFromTask<string>(path =>
            LoadAsync(() => _builder.BuildFromFolderAsync(path), Path.GetFileName(Path.TrimEndingDirectorySeparator(path))));

        // Next follows CanProceed, so it is disabled while loading and after any failed or empty
        // load.
        NextCommand = ReactiveCommand.Create(
            () => OnNext?.Invoke(),
            this.WhenAnyValue(x => x.CanProceed));
        BackCommand = ReactiveCommand.Create(() => OnBack?.Invoke());
    }

    public override string StepLabel => "Archivos JSON";

    public Action? OnNext { get; set; }
    public Action? OnBack { get; set; }

    public bool IsZipMode
    {
        get => _isZipMode;
        set => this.RaiseAndSetIfChanged(ref _isZipMode, value);
    }

    public bool CanProceed
    {
        get => _canProceed;
        private set => this.RaiseAndSetIfChanged(ref _canProceed, value);
    }

    public bool IsLoading
    {
        get => _isLoading;
        private set => this.RaiseAndSetIfChanged(ref _isLoading, value);
    }

    public string SourceDisplayName
    {
        get => _sourceDisplayName;
        private set => this.RaiseAndSetIfChanged(ref _sourceDisplayName, value);
    }

    public string StatusMessage
    {
        get => _statusMessage;
        private set => this.RaiseAndSetIfChanged(ref _statusMessage, value);
    }

    public ReactiveCommand<string, Unit> SelectZipCommand { get; }
    public ReactiveCommand<string, Unit> SelectFolderCommand { get; }
    public ReactiveCommand<Unit, Unit> NextCommand { get; }
    public ReactiveCommand<Unit, Unit> BackCommand { get; }

    /// <summary>
    /// A new source replaces the previous one, which is cleared first, so a failed load leaves
    /// nothing to process.
    /// </summary>
    private async Task LoadAsync(Func<Task<(byte[] bytes, int jsonCount)>> build, string displayName)
    {
        IsLoading = true;
        StatusMessage = "Cargando archivos JSON...";
        CanProceed = false;
        SourceDisplayName = string.Empty;
        _state.ZipContent = null;
        _state.JsonFileCount = 0;
        _state.JsonSourceDisplayName = string.Empty;

        try
        {
            // While this await runs, the state is already empty, so leaving the step mid-load
            // gives the later steps no source.
            var (bytes, count) = await build();
            // A source without JSONs is reported, but it leaves the state empty and Next disabled,
            // just as a failure does.
            if (count == 0)
            {
                StatusMessage = "La fuente seleccionada no contiene archivos JSON.";
                return;
            }

            _state.ZipContent = bytes;
            _state.JsonFileCount = count;
            _state.JsonSourceDisplayName = displayName;
            SourceDisplayName = displayName;
            StatusMessage = $"{count} archivo(s) JSON encontrado(s).";
            CanProceed = true;
        }
        catch (InvalidDataException)
        {
            StatusMessage = "El archivo seleccionado no es un ZIP válido.";
        }
        catch (Exception ex)
        {
            StatusMessage = $"Error al cargar: {ex.Message}";
        }
        finally
        {
            // IsLoading is cleared on every path, including the early return for an empty source.
            IsLoading = false;
        }
    }
}
