/*
 * Drives the supplier step. It imports a supplier spreadsheet from a picker or a drop, opens the
 * add and edit dialogs, and shows or hides the secondary grid columns. When the DataContext
 * becomes a StepProveedoresViewModel, the view gives it an edit callback and follows its
 * ShowAllProveedorColumns flag. Imports reach the view model through ExecuteImport and new
 * suppliers through AddProveedor, while edits are written straight into the existing row.
 */
using System.Diagnostics;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using ValmeDex.ProcesadorJson.App.ViewModels.Steps;
using ValmeDex.ProcesadorJson.Desktop.Views.Dialogs;
using ValmeDex.ProcesadorJson.App.ViewModels.Dialogs;
using ValmeDex.ProcesadorJson.App.Models;

namespace ValmeDex.ProcesadorJson.Desktop.Views.Steps;

public partial class StepProveedoresView : UserControl
{
    public StepProveedoresView()
    {
        InitializeComponent();

        BrowseButton.Click += async (_, _) => await BrowseForFileAsync();

        DropZoneBorder.AddHandler(DragDrop.DropEvent, OnDrop);
        DropZoneBorder.AddHandler(DragDrop.DragOverEvent, OnDragOver);

        AgregarProveedorButton.Click += async (_, _) => await OpenAgregarDialog();

        DownloadProveedoresButton.Click += (_, _) => 
            Process.Start(new ProcessStartInfo(StepProveedoresViewModel.ProveedoresTemplateUrl)
                { UseShellExecute = true });

        // The DataContext is set after construction, so the view-model wiring waits for this
        // event.
        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object? sender, EventArgs e)
    {
        if (DataContext is StepProveedoresViewModel vm)
        {
            vm.OnEditProveedor = async row => await OpenEditDialog(row);
            // Only changes to ShowAllProveedorColumns touch the grid; other property changes are
            // ignored.
            vm.PropertyChanged += (_, args) => 
            {
                if (args.PropertyName == nameof(StepProveedoresViewModel.ShowAllProveedorColumns))
                    UpdateColumnVisibility(vm.ShowAllProveedorColumns);
            };
            // Applies the current flag at once, since the handler above only reacts to later
            // changes.
            UpdateColumnVisibility(vm.ShowAllProveedorColumns);
        }
    }

    private void UpdateColumnVisibility(bool showAll)
    {
        // Index mapping: 5=ClasifDesc, 6=TipoOpDesc, 7=SectorDesc, 8=TipoCostoGastoDesc, 9=EsCombustibleExento
        // Secondary fields start at index 5 (ClasifDesc). Main fields are 0-4 (Nombre, Nrc, Nit, Excluido, DUI)
        for (int i = 5; i <= 8; i++)
        {
            // The bound check covers a grid with fewer columns: with seven columns, only columns 5
            // and 6 change.
            if (i < ProveedoresDataGrid.Columns.Count)
                ProveedoresDataGrid.Columns[i].IsVisible = showAll;
        }
    }

    private async Task OpenEditDialog(ProveedorRow existingRow)
    {
        if (TopLevel.GetTopLevel(this) is not Window window) return;
        var dialog = new AgregarProveedorDialog(AgregarProveedorViewModel.ForEdit(existingRow));
        // The dialog is modal to the owner window and yields a ProveedorRow, or null when it
        // closes without a result.
        var updated = await dialog.ShowDialog<ProveedorRow?>(window);
        // A null result leaves the existing row unchanged.
        if (updated == null) return;

        // Copy updated values back to the existing row
        existingRow.Nombre = updated.Nombre;
        // Fields are assigned one by one onto the same object, so the row the view model holds
        // stays the same instance.
        existingRow.Nit = updated.Nit;
        existingRow.Nrc = updated.Nrc;
        existingRow.TipoOperacion = updated.TipoOperacion;
        existingRow.Clasificacion = updated.Clasificacion;
        existingRow.Sector = updated.Sector;
        existingRow.TipoCostoGasto = updated.TipoCostoGasto;
        existingRow.EsCombustibleExento = updated.EsCombustibleExento;
        existingRow.EsSujetoExcluido = updated.EsSujetoExcluido;
        existingRow.Dui = updated.Dui;
    }

    private async Task OpenAgregarDialog()
    {
        // A host window and a StepProveedoresViewModel are both needed; without either, the button
        // does nothing.
        if (TopLevel.GetTopLevel(this) is not Window window) return;
        if (DataContext is not StepProveedoresViewModel vm) return;

        var dialog = new AgregarProveedorDialog();
        var result = await dialog.ShowDialog<ProveedorRow?>(window);
        // Only a non-null dialog result is added; closing the dialog without a result adds
        // nothing.
        if (result != null)
            vm.AddProveedor(result);
    }

    private void OnDragOver(object? sender, DragEventArgs e)
    {
        e.DragEffects = e.Data.Contains(DataFormats.Files) ? DragDropEffects.Copy : DragDropEffects.None;
        e.Handled = true;
    }

    private void OnDrop(object? sender, DragEventArgs e)
    {
        var files = e.Data.GetFiles();
        if (files == null) return;
        var path = files.FirstOrDefault()?.TryGetLocalPath();
        // As with the clients drop, only the first file counts, and it must end in .xlsx, compared
        // case-insensitively.
        if (path != null && path.EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase))
            ExecuteImport(path);
    }

    private async Task BrowseForFileAsync()
    {
        var window = TopLevel.GetTopLevel(this);
        if (window == null) return;

        var files = await window.StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            Title         = "Seleccionar archivo de proveedores",
            AllowMultiple = false,
            FileTypeFilter = new[] { new FilePickerFileType("Excel") { Patterns = new[] { "*.xlsx" } } }
        });

        // The count check comes first, so files[0] is read only when the picker returned a file; a
        // cancelled picker gives an empty list.
        if (files.Count > 0 && files[0].TryGetLocalPath() is string path)
            ExecuteImport(path);
    }

    private void ExecuteImport(string path)
    {
        // Subscribe starts the import command. With any other DataContext, the path is discarded.
        if (DataContext is StepProveedoresViewModel vm)
            vm.ImportCommand.Execute(path).Subscribe();
    }
}
