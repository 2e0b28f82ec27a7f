/*
 * Avalonia user control whose content is defined entirely in its markup.
 */
using Avalonia.Controls;

namespace ValmeDex.ProcesadorJson.Desktop.Views.Steps;

public partial class Step3ValidacionView : UserControl
{
    public Step3ValidacionView()
    {
        // Builds the controls declared in the paired AXAML file.
        InitializeComponent();
    }
}
