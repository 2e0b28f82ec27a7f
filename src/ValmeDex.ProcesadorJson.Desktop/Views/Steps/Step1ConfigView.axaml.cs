/*
 * Code-behind for the configuration step view; it only loads markup.
 */
using Avalonia.Controls;

namespace ValmeDex.ProcesadorJson.Desktop.Views.Steps;

public partial class Step1ConfigView : UserControl
{
    public Step1ConfigView()
    {
        InitializeComponent();
    }
}
