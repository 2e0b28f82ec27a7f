using System.Collections.Generic;
using System.Linq;
using ReactiveUI;
using ValmeDex.Modules.JsonProcessor.Services.Excel;
using ValmeDex.ProcesadorJson.App.Models;
using ValmeDex.ProcesadorJson.App.Services;
using ValmeDex.ProcesadorJson.App.ViewModels.Steps;

namespace ValmeDex.ProcesadorJson.App.ViewModels;

/// <summary>
/// The JSON processor wizard. Its steps share one WizardState: configuration, then suppliers for
/// purchases or clients for sales, then the JSON source, validation and result.
/// </summary>
public class WizardViewModel : ViewModelBase
{
    private readonly WizardState _state = new();
    private readonly ProcessorAdapter _processorAdapter;
    private readonly ExcelProveedorImporter _proveedorImporter;
    private readonly DesktopExcelClienteImporter _clienteImporter;
    private ViewModelBase _currentStep = null!;
    private int _currentStepIndex;
    private IReadOnlyList<string> _stepLabels = [];

    public WizardViewModel(
        ProcessorAdapter processorAdapter,
        ExcelProveedorImporter proveedorImporter,
        DesktopExcelClienteImporter clienteImporter)
    {
        _processorAdapter = processorAdapter;
        _proveedorImporter = proveedorImporter;
        _clienteImporter = clienteImporter;
        StartSession();
    }

    public Step1ConfigViewModel Step1 { get; private set; } = null!;
    public StepProveedoresViewModel StepProveedores { get; private set; } = null!;
    public StepClientesViewModel StepClientes { get; private set; } = null!;
    public Step2JsonSourceViewModel Step2 { get; private set; } = null!;
    public Step3ValidacionViewModel Step3 { get; private set; } = null!;
    public Step4ResultadoViewModel Step4 { get; private set; } = null!;

    public ViewModelBase CurrentStep
    {
        get => _currentStep;
        private set => this.RaiseAndSetIfChanged(ref _currentStep, value);
    }

    public int CurrentStepIndex
    {
        get => _currentStepIndex;
        private set => this.RaiseAndSetIfChanged(ref _currentStepIndex, value);
    }

    public IReadOnlyList<string> StepLabels
    {
        get => _stepLabels;
        private set => this.RaiseAndSetIfChanged(ref _stepLabels, value);
    }

    /// <summary>
    /// Fresh steps over the shared state, shown from the first one. Step 4's "Nueva sesión" resets
    /// the state and comes back here.
    /// </summary>
    private void StartSession()
    {
        Step1 = new Step1ConfigViewModel(_state) { OnNext = Next };
        StepProveedores = new StepProveedoresViewModel(_state, _proveedorImporter) { OnNext = Next, OnBack = Back };
        StepClientes = new StepClientesViewModel(_state, _clienteImporter) { OnNext = Next, OnBack = Back };
        Step2 = new Step2JsonSourceViewModel(_state, new JsonSourceBuilder()) { OnNext = Next, OnBack = Back };
        Step3 = new Step3ValidacionViewModel(_state, _processorAdapter) { OnNext = Next, OnBack = Back };
        Step4 = new Step4ResultadoViewModel(_state)
        {
            OnNewSession = () =>
            {
                _state.Reset();
                StartSession();
            }
        };

        // The labels follow the mode chosen in step 1; WhenAnyValue also gives the first ones.
        Step1.WhenAnyValue(x => x.IsModoSoloVentas).Subscribe(_ => StepLabels = Steps().Select(s => s.StepLabel).ToList());
        GoTo(0);
    }

    /// <summary>The steps of the current mode, in order.</summary>
    private List<ViewModelBase> Steps()
    {
        var steps = new List<ViewModelBase> { Step1 };
        if (_state.Modo != ModoProcesamiento.SoloVentas) steps.Add(StepProveedores);
        if (_state.Modo != ModoProcesamiento.SoloCompras) steps.Add(StepClientes);
        steps.AddRange([Step2, Step3, Step4]);
        return steps;
    }

    private void Next() => GoTo(Steps().IndexOf(CurrentStep) + 1);

    private void Back() => GoTo(Steps().IndexOf(CurrentStep) - 1);

    private void GoTo(int index)
    {
        var steps = Steps();
        CurrentStepIndex = index;
        CurrentStep = steps[index];

        // Steps 3 and 4 read the state that the earlier steps wrote.
        if (CurrentStep == Step3) Step3.Refresh();
        if (CurrentStep == Step4) Step4.Refresh();
    }
}
