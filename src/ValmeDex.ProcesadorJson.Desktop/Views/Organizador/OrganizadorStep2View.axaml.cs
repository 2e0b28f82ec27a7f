/*
 * Code-behind for the second organiser step view; it only loads markup.
 */
using Avalonia.Controls;

namespace ValmeDex.ProcesadorJson.Desktop.Views.Organizador;

public partial class OrganizadorStep2View : UserControl
{
    public OrganizadorStep2View() => InitializeComponent();
}
