/*
 * Lets the user hand a client spreadsheet to the clients step, either through a file picker or by
 * dropping a file on the drop zone. Both routes end in ExecuteImportClientes, which passes the
 * local path to the view model's import command. The download button opens the template address in
 * the system shell.
 */
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Input;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using System;
using System.Diagnostics;
using ValmeDex.ProcesadorJson.App.ViewModels.Steps;

namespace ValmeDex.ProcesadorJson.Desktop.Views.Steps;

public partial class StepClientesView : UserControl
{
    public StepClientesView()
    {
        // The wizard template picks this view for StepClientesViewModel.
        InitializeComponent();

        BrowseClientesButton.Click += async (_, _) => await BrowseForClientesFileAsync();

        DropZoneClientes.AddHandler(DragDrop.DropEvent, OnDropClientes);
        DropZoneClientes.AddHandler(DragDrop.DragOverEvent, OnDragOver);

        DownloadClientesButton.Click += (_, _) =>
        {
            var psi = new ProcessStartInfo(StepClientesViewModel.ClientesTemplateUrl)
            {
                UseShellExecute = true
            };
            Process.Start(psi);
        };
    }

    private void OnDragOver(object? sender, DragEventArgs e)
    {
        // Offers a copy only when the drag carries files. Marking the event handled stops it from
        // routing further.
        e.DragEffects = e.Data.Contains(DataFormats.Files)
            ? DragDropEffects.Copy
            : DragDropEffects.None;
        e.Handled = true;
    }

    private void OnDropClientes(object? sender, DragEventArgs e)
    {
        var files = e.Data.GetFiles();
        if (files is null)
        {
            return;
        }

        // Only the first dropped file is used. A file with no local path yields null and is
        // ignored.
        var imported = files.FirstOrDefault()?.TryGetLocalPath();

        // The extension check ignores case, so Clientes.XLSX is accepted, while a .xls or .csv
        // drop is ignored.
        if (imported is not null && imported.EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase))
        {
            ExecuteImportClientes(imported);
        }
    }

    private async Task BrowseForClientesFileAsync()
    {
        var top = TopLevel.GetTopLevel(this);
        // A null top level means the view is not attached to a window, so no picker can be opened.
        if (top is null)
        {
            return;
        }

        var storage = top.StorageProvider;

        var picked = await storage.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            Title = "Seleccionar archivo de clientes",
            AllowMultiple = false,
            FileTypeFilter = new[]
            {
                new FilePickerFileType("Excel")
                {
                    Patterns = new[] { "*.xlsx" }
                }
            }
        });

        if (picked.Count > 0)
        {
            var imported = picked[0].TryGetLocalPath();
            if (imported is not null)
            {
                ExecuteImportClientes(imported);
            }
        }
    }

    private void ExecuteImportClientes(string path)
    {
        if (DataContext is StepClientesViewModel vm)
        {
            // Execute returns an observable, and Subscribe starts the command. If the DataContext
            // is not a StepClientesViewModel, the path is discarded.
            vm.ImportClientesCommand.Execute(path).Subscribe();
        }
    }
}
