/*
 * Code-behind for the first organiser step view; it only loads markup.
 */
using Avalonia.Controls;

namespace ValmeDex.ProcesadorJson.Desktop.Views.Organizador;

public partial class OrganizadorStep1View : UserControl
{
    public OrganizadorStep1View() => InitializeComponent();
}
