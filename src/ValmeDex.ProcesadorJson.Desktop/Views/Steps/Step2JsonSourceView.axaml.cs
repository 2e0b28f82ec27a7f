/*
 * Lets the user pick a ZIP archive or a folder of JSON files, by drag-and-drop onto one of two
 * drop zones or through the platform file and folder pickers. Each route reduces its input to a
 * single local path and passes it to the matching command on a Step2JsonSourceViewModel data
 * context. If the data context is some other type, the path is dropped without effect.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Input;
using Avalonia.Platform.Storage;
using ValmeDex.ProcesadorJson.App.ViewModels.Steps;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace ValmeDex.ProcesadorJson.Desktop.Views.Steps;

public partial class Step2JsonSourceView : UserControl
{
    public Step2JsonSourceView()
    {
        InitializeComponent();

        // The handlers are async lambdas, so picker dialogs run without blocking the UI thread.
        BrowseZipButton.Click += async (_, _) => await BrowseZipAsync();
        BrowseFolderButton.Click += async (_, _) => await BrowseFolderAsync();

        DropZoneZip.AddHandler(DragDrop.DropEvent, OnDropZip);
        DropZoneZip.AddHandler(DragDrop.DragOverEvent, OnDragOver);
        DropZoneFolder.AddHandler(DragDrop.DropEvent, OnDropFolder);
        DropZoneFolder.AddHandler(DragDrop.DragOverEvent, OnDragOver);
    }

    private void OnDragOver(object? sender, DragEventArgs e)
    {
        // Both zones share this check, which only tests for file data; the extension and folder
        // tests happen at drop time.
        e.DragEffects = e.Data.Contains(DataFormats.Files) ? DragDropEffects.Copy : DragDropEffects.None;
        e.Handled = true;
    }

    private void OnDropZip(object? sender, DragEventArgs e)
    {
        // Only the first dropped item counts, and items with no local path give null and are
        // ignored.
        var path = e.Data.GetFiles()?.FirstOrDefault()?.TryGetLocalPath();
        if (path != null && path.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
        {
            ExecuteZip(path);
        }
    }

    private void OnDropFolder(object? sender, DragEventArgs e)
    {
        var path = e.Data.GetFiles()?.FirstOrDefault()?.TryGetLocalPath();
        // Directory.Exists rejects dropped files and missing paths, so only real folders reach the
        // command.
        if (path != null && Directory.Exists(path))
        {
            ExecuteFolder(path);
        }
    }

    private async Task BrowseZipAsync()
    {
        var topLevel = TopLevel.GetTopLevel(this);
        // GetTopLevel is null when the control is not attached to a window, and then no picker can
        // open.
        if (topLevel == null) return;

        var storageProvider = topLevel.StorageProvider;
        var result = await storageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            Title = "Seleccionar archivo ZIP",
            AllowMultiple = false,
            FileTypeFilter = new[]
            {
                new FilePickerFileType("ZIP") { Patterns = new[] { "*.zip" } }
            }
        });

        // An empty result means the dialog was cancelled.
        if (result.Count > 0)
        {
            var path = result[0].TryGetLocalPath();
            if (path != null)
            {
                ExecuteZip(path);
            }
        }
    }

    private async Task BrowseFolderAsync()
    {
        var topLevel = TopLevel.GetTopLevel(this);
        if (topLevel == null) return;

        var storageProvider = topLevel.StorageProvider;
        var result = await storageProvider.OpenFolderPickerAsync(new FolderPickerOpenOptions
        {
            Title = "Seleccionar carpeta con JSONs",
            AllowMultiple = false
        });

        if (result.Count > 0)
        {
            var path = result[0].TryGetLocalPath();
            if (path != null)
            {
                ExecuteFolder(path);
            }
        }
    }

    private void ExecuteZip(string path)
    {
        if (DataContext is Step2JsonSourceViewModel vm)
        {
            // The observable that Execute returns is subscribed so the command runs; no result or
            // error handler is attached.
            vm.SelectZipCommand.Execute(path).Subscribe();
        }
    }

    private void ExecuteFolder(string path)
    {
        if (DataContext is Step2JsonSourceViewModel vm)
        {
            vm.SelectFolderCommand.Execute(path).Subscribe();
        }
    }
}
