/*
 * Dialog window that collects supplier data through its view model and closes with the row that
 * model builds, or with null on cancel.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using ValmeDex.ProcesadorJson.App.ViewModels.Dialogs;

namespace ValmeDex.ProcesadorJson.Desktop.Views.Dialogs;

public partial class AgregarProveedorDialog : Window
{
    public AgregarProveedorDialog()
        : this(new AgregarProveedorViewModel(false))
    {
    }

    public AgregarProveedorDialog(AgregarProveedorViewModel vm)
    {
        DataContext = vm;
        InitializeComponent();

        AgregarButton.Click += OnAgregar;
        CancelarButton.Click += OnCancelar;
    }

    private void OnAgregar(object? sender, RoutedEventArgs e)
    {
        // An invalid model leaves the window open, so only valid input produces a result.
        if (DataContext is AgregarProveedorViewModel vm && vm.IsValid)
            Close(vm.BuildRow());
    }

    /// <summary>
    /// A null result separates cancelling from adding.
    /// </summary>
    private void OnCancelar(object? sender, RoutedEventArgs e) => Close(null);
}
