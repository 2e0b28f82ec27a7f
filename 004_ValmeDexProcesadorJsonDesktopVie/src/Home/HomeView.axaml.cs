using Avalonia.Controls;

namespace ValmeDex.ProcesadorJson.Desktop.Views.Home;

public partial class HomeView : UserControl
{
    /// <summary>
    /// Markup only. The main window's data template picks this view for HomeViewModel.
    /// </summary>
    public HomeView() => InitializeComponent();
}
