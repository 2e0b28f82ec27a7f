/*
 * Wires the result step's download button to a ZIP save dialog, then hands the chosen local path
 * to the view model's save command.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using ValmeDex.ProcesadorJson.App.ViewModels.Steps;

namespace ValmeDex.ProcesadorJson.Desktop.Views.Steps;

public partial class Step4ResultadoView : UserControl
{
    public Step4ResultadoView()
    {
        InitializeComponent();
        DownloadButton.Click += async (_, _) => await DownloadZipAsync();
    }

    private async Task DownloadZipAsync()
    {
        // Does nothing until the DataContext is the result step's view model.
        if (DataContext is not Step4ResultadoViewModel vm)
            return;

        var topLevel = TopLevel.GetTopLevel(this);
        if (topLevel == null)
            return;

        var file = await topLevel.StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
        {
            Title = "Guardar resultado",
            SuggestedFileName = vm.SuggestedFileName,
            FileTypeChoices = [new FilePickerFileType("ZIP") { Patterns = ["*.zip"] }]
        });

        // Null when the dialog is cancelled or the picked file has no local path, so nothing is
        // saved.
        var targetPath = file?.TryGetLocalPath();
        if (targetPath is not null)
            vm.SaveZipCommand.Execute(targetPath).Subscribe();
    }
}
