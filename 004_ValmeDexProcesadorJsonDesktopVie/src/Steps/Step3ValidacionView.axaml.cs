using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using ValmeDex.ProcesadorJson.App.ViewModels.Steps;

namespace ValmeDex.ProcesadorJson.Desktop.Views.Steps;

public partial class Step3ValidacionView : UserControl
{
    public Step3ValidacionView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Group rows are Borders whose DataContext is a Step3GrupoVm. Any other sender is ignored.
    /// </summary>
    private void OnRowDoubleTapped(object? sender, TappedEventArgs e)
    {
        if (DataContext is not Step3ValidacionViewModel vm) return;
        if (sender is Border border && border.DataContext is App.ViewModels.Steps.Step3GrupoVm grupo)
        {
            // The command gets the group's position in GruposConError, which is -1 when the group
            // is not found.
            var index = vm.GruposConError.IndexOf(grupo);
            vm.ExclusiveToggleErrorDetailCommand.Execute(index);
        }
    }
}
