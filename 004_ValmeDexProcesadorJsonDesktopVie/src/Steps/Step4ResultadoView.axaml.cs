using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using ValmeDex.ProcesadorJson.App.ViewModels.Steps;

namespace ValmeDex.ProcesadorJson.Desktop.Views.Steps;

public partial class Step4ResultadoView : UserControl
{
    public Step4ResultadoView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Both handlers pass the row's view model itself, not an index. They differ only in the toggle
    /// command used for downloaded versus failed sources.
    /// </summary>
    private void OnDownloadedSourceRowDoubleTapped(object? sender, TappedEventArgs e)
    {
        if (DataContext is not Step4ResultadoViewModel vm) return;
        if (sender is Border border && border.DataContext is DownloadedSourceViewModel src)
            vm.ExclusiveToggleSourceDetailCommand.Execute(src);
    }

    private void OnFailedSourceRowDoubleTapped(object? sender, TappedEventArgs e)
    {
        if (DataContext is not Step4ResultadoViewModel vm) return;
        if (sender is Border border && border.DataContext is DownloadedSourceViewModel src)
            vm.ExclusiveToggleFailedDetailCommand.Execute(src);
    }
}
