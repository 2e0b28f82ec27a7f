using Avalonia.Controls;
using System.Diagnostics;
using System.Reflection;

namespace ValmeDex.ProcesadorJson.Desktop;

public partial class MainWindow : Window
{
    private const string WebsiteUrl = "https://valmedex.example";

    public MainWindow()
    {
        InitializeComponent();
        var asmVer = Assembly.GetEntryAssembly()?.GetName().Version;
        var ver = asmVer is not null ? $"v{asmVer.Major}.{asmVer.Minor}.{asmVer.Build}" : "dev";
        FooterVersion.Text = $"© {DateTime.Now.Year} ValmeDex  ·  {ver}";
    }

    private void OnWebsiteClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        // UseShellExecute makes the OS open the URL in the default browser instead of trying to
        // run it as a program.
        Process.Start(new ProcessStartInfo(WebsiteUrl) { UseShellExecute = true });
    }
}
