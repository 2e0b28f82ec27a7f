/*
 * Presents the outcome stored in `WizardState.ProcessResult` and lets the user save the generated
 * ZIP. Every derived property allows for a null result and falls back to false, null or an empty
 * list. These properties raise nothing by themselves, so the owner calls `Refresh` once the result
 * has been set. `SaveZipCommand` receives a destination path from the caller and is enabled only
 * while `HasZip` is true.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive;
using System.Threading.Tasks;
using ReactiveUI;
using ValmeDex.ProcesadorJson.App.Models;
using ValmeDex.Modules.JsonProcessor.Models;

namespace ValmeDex.ProcesadorJson.App.ViewModels.Steps;

public class Step4ResultadoViewModel : ViewModelBase
{
    private readonly WizardState _state;
    private bool _isSaving;

    public override string StepLabel => "Resultado";

    public Step4ResultadoViewModel(WizardState state)
    {
        _state = state;

        NewSessionCommand = ReactiveCommand.Create(() => OnNewSession?.Invoke());
        SaveZipCommand = ReactiveCommand.CreateFromTask<string>(
            SaveZipAsync,
            this.WhenAnyValue(x => x.HasZip));
    }

    public Action? OnNewSession { get; set; }

    public ProcessResumen? Resumen => _state.ProcessResult?.Resumen;

    public bool Success => _state.ProcessResult?.Success ?? false;

    /// <summary>
    /// A null array and a zero-length array both count as having no ZIP.
    /// </summary>
    public bool HasZip => _state.ProcessResult?.ZipContent is { Length: > 0 };

    /// <summary>
    /// With no result this returns a new empty list, not a list held in the state.
    /// </summary>
    public List<string> GlobalErrors => _state.ProcessResult?.Errores ?? [];

    public bool HasGlobalErrors => GlobalErrors.Count > 0;

    /// <summary>
    /// A valid period gives a name such as "Resultado-Marzo" plus the year plus ".zip" for month 3.
    /// A month outside 1 to 12 or a year of zero or less falls back to the local current time in
    /// the yyyyMMdd_HHmmss format.
    /// </summary>
    public string SuggestedFileName
    {
        get
        {
            int mes = _state.PeriodoMes;
            int anio = _state.PeriodoAnio;
            if (mes >= 1 && mes <= 12 && anio > 0)
            {
                // The month is 1-based and the array index is 0-based, and the range check above
                // keeps the index between 0 and 11.
                return $"Resultado-{MesesNombres[mes - 1]}{anio}.zip";
            }
            return $"Resultado_{DateTime.Now:yyyyMMdd_HHmmss}.zip";
        }
    }

    internal static readonly string[] MesesNombres =
    [
        "Enero", "Febrero", "Marzo", "Abril", "Mayo", "Junio",
        "Julio", "Agosto", "Septiembre", "Octubre", "Noviembre", "Diciembre"
    ];

    public IEnumerable<DocumentoResult> Documentos =>
        _state.ProcessResult?.Documentos ?? [];

    public bool IsSaving
    {
        get => _isSaving;
        private set => this.RaiseAndSetIfChanged(ref _isSaving, value);
    }

    public ReactiveCommand<Unit, Unit> NewSessionCommand { get; }
    public ReactiveCommand<string, Unit> SaveZipCommand { get; }

    /// <summary>
    /// `SuggestedFileName` is included because the period values also live in the shared state.
    /// </summary>
    public void Refresh()
    {
        this.RaisePropertyChanged(nameof(Resumen));
        this.RaisePropertyChanged(nameof(Success));
        this.RaisePropertyChanged(nameof(HasZip));
        this.RaisePropertyChanged(nameof(GlobalErrors));
        this.RaisePropertyChanged(nameof(HasGlobalErrors));
        this.RaisePropertyChanged(nameof(Documentos));
        this.RaisePropertyChanged(nameof(SuggestedFileName));
    }

    /// <summary>
    /// Returns silently when there is no ZIP. Write errors are not caught here, but the finally
    /// block still clears `IsSaving`.
    /// </summary>
    private async Task SaveZipAsync(string destinationPath)
    {
        var zipBytes = _state.ProcessResult?.ZipContent;
        if (zipBytes is null) return;

        IsSaving = true;
        try
        {
            await File.WriteAllBytesAsync(destinationPath, zipBytes);
        }
        finally
        {
            IsSaving = false;
        }
    }
}
