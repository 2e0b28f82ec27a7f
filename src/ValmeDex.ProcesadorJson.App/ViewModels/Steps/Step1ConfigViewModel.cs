using System;
using System.Collections.Generic;
using System.Reactive;
using ReactiveUI;
using ValmeDex.ProcesadorJson.App.Models;

namespace ValmeDex.ProcesadorJson.App.ViewModels.Steps;

/// <summary>
/// Step 1: the processing mode, the fiscal period and the taxpayer. Every value is read from and
/// written to the shared WizardState.
/// </summary>
public class Step1ConfigViewModel : ViewModelBase
{
    private readonly WizardState _state;

    public Step1ConfigViewModel(WizardState state)
    {
        _state = state;
        NextCommand = ReactiveCommand.Create(() => OnNext?.Invoke());
    }

    public override string StepLabel => "Configuración";

    public Action? OnNext { get; set; }

    public bool IsModoSoloCompras
    {
        get => _state.Modo == ModoProcesamiento.SoloCompras;
        // As with the organiser's mode, only the button being selected changes the mode.
        set { if (value) SetModo(ModoProcesamiento.SoloCompras); }
    }

    public bool IsModoSoloVentas
    {
        get => _state.Modo == ModoProcesamiento.SoloVentas;
        set { if (value) SetModo(ModoProcesamiento.SoloVentas); }
    }

    public IReadOnlyList<string> Meses => Step4ResultadoViewModel.MesesNombres;

    /// <summary>0-based index into Meses; PeriodoMes is 1-based.</summary>
    public int SelectedMesIndex
    {
        get => _state.PeriodoMes - 1;
        set { _state.PeriodoMes = value + 1; this.RaisePropertyChanged(); }
    }

    public int Anio
    {
        get => _state.PeriodoAnio;
        set { _state.PeriodoAnio = value; this.RaisePropertyChanged(); }
    }

    public string ContribuyenteNombre
    {
        get => _state.Contribuyente.Nombre;
        set { _state.Contribuyente.Nombre = value; this.RaisePropertyChanged(); }
    }

    public string ContribuyenteNit
    {
        get => _state.Contribuyente.Nit;
        set { _state.Contribuyente.Nit = value; this.RaisePropertyChanged(); }
    }

    /// <summary>A blank NRC is kept as null, as WizardState.Reset leaves it.</summary>
    public string? ContribuyenteNrc
    {
        get => _state.Contribuyente.Nrc;
        set { _state.Contribuyente.Nrc = string.IsNullOrWhiteSpace(value) ? null : value; this.RaisePropertyChanged(); }
    }

    public ReactiveCommand<Unit, Unit> NextCommand { get; }

    private void SetModo(ModoProcesamiento modo)
    {
        _state.Modo = modo;
        this.RaisePropertyChanged(nameof(IsModoSoloCompras));
        this.RaisePropertyChanged(nameof(IsModoSoloVentas));
    }
}
