using Avalonia.Controls;
using ValmeDex.ProcesadorJson.App.ViewModels.Steps;

namespace ValmeDex.ProcesadorJson.Desktop.Views.Steps;

public partial class Step2JsonSourceView : UserControl
{
    public Step2JsonSourceView()
    {
        InitializeComponent();

        // Wire file browse dialog
        FolderPathBox.AttachedToVisualTree += (_, _) =>
        {
            // VisualRoot is only a Window once the box is attached to the tree. If DataContext is
            // not yet this view model, BrowseFolderAsync is left unset. Each re-attach assigns a
            // fresh delegate bound to the current window.
            if (VisualRoot is Window window && DataContext is Step2JsonSourceViewModel vm)
            {
                vm.BrowseFolderAsync = async () =>
                {
                    var files = await window.StorageProvider.OpenFilePickerAsync(
                        new Avalonia.Platform.Storage.FilePickerOpenOptions
                        {
                            Title = "Seleccionar archivo",
                            FileTypeFilter =
                            [
                                new Avalonia.Platform.Storage.FilePickerFileType("JSON / ZIP")
                                {
                                    // The first filter is the default and accepts all three
                                    // supported extensions together.
                                    Patterns = ["*.json", "*.zip", "*.7z"]
                                },
                                new Avalonia.Platform.Storage.FilePickerFileType("JSON") { Patterns = ["*.json"] },
                                new Avalonia.Platform.Storage.FilePickerFileType("ZIP") { Patterns = ["*.zip"] },
                                new Avalonia.Platform.Storage.FilePickerFileType("7z") { Patterns = ["*.7z"] },
                                Avalonia.Platform.Storage.FilePickerFileTypes.All
                            ],
                            AllowMultiple = false
                        });
                    // Returns the local path of the one picked file, or null when the picker is
                    // cancelled.
                    return files.Count > 0 ? files[0].Path.LocalPath : null;
                };
            }
        };
    }
}
