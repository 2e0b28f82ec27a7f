using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace ValmeDex.ProcesadorJson.Desktop.Views.Steps;

public partial class Step1ConfigView : UserControl
{
    public Step1ConfigView()
    {
        // Loads the markup; its bindings resolve against DataContext at runtime, uncompiled.
        InitializeComponent();
    }
}
