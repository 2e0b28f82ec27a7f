/*
 * Runs the two-step organiser by swapping CurrentStep between the given step view models and
 * wiring their callbacks, starting on step one.
 */
using System;
using ValmeDex.Modules.DteOrganizador.Contracts;
using ValmeDex.Modules.DteOrganizador.Models;
using ReactiveUI;

namespace ValmeDex.ProcesadorJson.App.ViewModels.Organizador;

public class OrganizadorWizardViewModel : ViewModelBase
{
    private readonly OrganizadorStep1ViewModel _step1;
    private readonly OrganizadorStep2ViewModel _step2;
    private ViewModelBase _currentStep;

    public Action? OnVolver { get; set; }

    public ViewModelBase CurrentStep
    {
        get => _currentStep;
        private set => this.RaiseAndSetIfChanged(ref _currentStep, value);
    }

    public OrganizadorStep1ViewModel Step1 => _step1;
    public OrganizadorStep2ViewModel Step2 => _step2;

    public OrganizadorWizardViewModel(
        OrganizadorStep1ViewModel step1,
        OrganizadorStep2ViewModel step2)
    {
        _step1 = step1;
        _step2 = step2;
        _currentStep = step1;

        // A finished organisation stores the result in step two before switching to it, so the
        // step shows the new result.
        step1.OnResultado = result =>
        {
            _step2.Result = result;
            CurrentStep = _step2;
        };

        // Step one's "Volver" leaves the organiser through the owner's OnVolver.
        step1.OnVolver = () => OnVolver?.Invoke();

        // Restarting clears the chosen ZIP, which also disables step one's Organizar command, and
        // returns to step one; the mode and step two's old result are left as they were.
        step2.OnNuevaOrganizacion = () =>
        {
            _step1.ZipContent = null;
            _step1.ZipFileName = string.Empty;
            CurrentStep = _step1;
        };
    }
}
