using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using ValmeDex.ProcesadorJson.App.ViewModels.Steps;

namespace ValmeDex.ProcesadorJson.Desktop.Views.Steps;

public partial class StepProveedoresView : UserControl
{
    public StepProveedoresView()
    {
        InitializeComponent();
        ProveedoresGrid.LoadingRow += OnGridLoadingRow;
    }

    private void OnGridLoadingRow(object? sender, DataGridRowEventArgs e)
    {
        // The grid creates its rows, so the double-tap handler is attached to each row as it
        // loads.
        e.Row.DoubleTapped += OnRowDoubleTapped;
    }

    private void OnRowDoubleTapped(object? sender, TappedEventArgs e)
    {
        if (DataContext is not StepProveedoresViewModel vm) return;
        if (sender is DataGridRow row && row.DataContext is Step1ProveedorVm proveedor)
        {
            // The command gets the row's position in Proveedores, which is -1 when the row is not
            // found.
            var index = vm.Proveedores.IndexOf(proveedor);
            vm.ExclusiveToggleLogDetailCommand.Execute(index);
        }
    }
}
