/*
 * Hosts the main window. It stamps the footer with the current year and the entry-assembly
 * version, binds the main view model, and gives the organiser steps their file dialogs. Step one's
 * callback reads a chosen ZIP into memory and sets its bytes and file name on that step. Step
 * two's callback writes the step's result bytes to a path the user picks.
 */
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using System.Diagnostics;
using System.Reflection;
using ValmeDex.ProcesadorJson.App.ViewModels;
using ValmeDex.ProcesadorJson.App.ViewModels.Organizador;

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

    /// <summary>
    /// The organiser's views are markup only, so the window hands its view models the file
    /// pickers.
    /// </summary>
    public MainWindow(MainWindowViewModel viewModel) : this()
    {
        DataContext = viewModel;
        // Both async handlers run fire-and-forget; discarding the task lets them fit the view
        // models' parameterless callbacks.
        viewModel.Organizador.Step1.OnSelectZip = () => _ = SelectOrganizadorZipAsync(viewModel.Organizador.Step1);
        viewModel.Organizador.Step2.OnGuardarZip = () => _ = GuardarOrganizadorZipAsync(viewModel.Organizador.Step2);
    }

    private async Task SelectOrganizadorZipAsync(OrganizadorStep1ViewModel step1)
    {
        var files = await StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            Title = "Seleccionar archivo ZIP",
            AllowMultiple = false,
            FileTypeFilter = [new FilePickerFileType("ZIP") { Patterns = ["*.zip"] }]
        });
        // Null when the picker is cancelled or the file has no local path.
        if (files.Count == 0 || files[0].TryGetLocalPath() is not string path) return;

        step1.ZipContent = await File.ReadAllBytesAsync(path);
        step1.ZipFileName = Path.GetFileName(path);
    }

    private async Task GuardarOrganizadorZipAsync(OrganizadorStep2ViewModel step2)
    {
        // There is nothing to save unless a result exists with at least one byte of ZIP content.
        if (step2.Result?.ZipContent is not { Length: > 0 } zip) return;

        var file = await StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
        {
            Title = "Guardar DTEs organizados",
            SuggestedFileName = "DTE-Organizados.zip",
            FileTypeChoices = [new FilePickerFileType("ZIP") { Patterns = ["*.zip"] }]
        });
        // A cancelled picker gives null, and a file without a local path is skipped too, so
        // nothing is written in either case.
        if (file?.TryGetLocalPath() is string path)
            await File.WriteAllBytesAsync(path, zip);
    }

    private void OnWebsiteClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        Process.Start(new ProcessStartInfo(WebsiteUrl) { UseShellExecute = true });
    }
}
