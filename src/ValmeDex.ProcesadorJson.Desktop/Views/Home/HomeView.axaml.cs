using Avalonia.Controls;

namespace ValmeDex.ProcesadorJson.Desktop.Views.Home;

/// <summary>
/// Vista principal (Dashboard).
/// Markup only. The main window's data template picks this view for HomeViewModel.
/// </summary>
public partial class HomeView : UserControl
{
    public HomeView()
    {
        // Loads the markup, whose buttons bind commands from the DataContext.
        InitializeComponent();
    }
}
