/*
 * Second step of the organiser: shows the OrganizadorResult it is given and exposes save and
 * restart commands whose actions the owner supplies.
 */
using System;
using System.Reactive;
using ValmeDex.Modules.DteOrganizador.Models;
using ReactiveUI;

namespace ValmeDex.ProcesadorJson.App.ViewModels.Organizador;

public class OrganizadorStep2ViewModel : ViewModelBase
{
    private OrganizadorResult? _result;

    public override string StepLabel => "Resultado";

    public Action? OnGuardarZip { get; set; }
    public Action? OnNuevaOrganizacion { get; set; }

    public OrganizadorResult? Result
    {
        get => _result;
        set => this.RaiseAndSetIfChanged(ref _result, value);
    }

    public IReactiveCommand GuardarZipCommand { get; }
    public IReactiveCommand NuevaOrganizacionCommand { get; }

    public OrganizadorStep2ViewModel()
    {
        // Saving is enabled only when a result is set and its ZipContent holds at least one byte.
        GuardarZipCommand = ReactiveCommand.Create(
            () => OnGuardarZip?.Invoke(),
            this.WhenAnyValue(x => x.Result, r => r?.ZipContent is { Length: > 0 }));

        NuevaOrganizacionCommand = ReactiveCommand.Create(() => OnNuevaOrganizacion?.Invoke());
    }
}
