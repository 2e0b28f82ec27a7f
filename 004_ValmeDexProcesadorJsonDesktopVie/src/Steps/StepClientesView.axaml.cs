using Avalonia.Controls;
using ValmeDex.ProcesadorJson.App.ViewModels.Steps;

namespace ValmeDex.ProcesadorJson.Desktop.Views.Steps;

public partial class StepClientesView : UserControl
{
    public StepClientesView()
    {
        // Markup only. The wizard template picks this view for StepClientesViewModel.
        InitializeComponent();
    }
}
