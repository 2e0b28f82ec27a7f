/*
 * Backs the add/edit supplier dialog. It holds the typed fields and four catalog selections,
 * reports whether they form a valid supplier, and turns them into a ProveedorRow. ForEdit fills it
 * from an existing row, and the catalogs come from ProveedorCatalogos. Every setter that can
 * change validity also raises IsValid, because IsValid is computed and has no backing field of its
 * own.
 */
using System.Collections.Generic;
using System.Linq;
using ValmeDex.ProcesadorJson.App.Models;
using ReactiveUI;

namespace ValmeDex.ProcesadorJson.App.ViewModels.Dialogs;

public class AgregarProveedorViewModel : ViewModelBase
{
    private string _nombre = string.Empty;
    private string? _nit;
    private string? _nrc;
    private CatalogItem? _selectedTipoOperacion;
    private CatalogItem? _selectedClasificacion;
    private CatalogItem? _selectedSector;
    private CatalogItem? _selectedTipoCostoGasto;
    private bool _esCombustibleExento;
    private bool _esSujetoExcluido;
    private string? _dui;

    public bool IsEditMode { get; }
    public string Title => IsEditMode ? "Editar Proveedor" : "Agregar Proveedor";
    public string ConfirmButtonLabel => IsEditMode ? "Guardar cambios" : "Agregar proveedor";

    public AgregarProveedorViewModel(bool isEditMode = false)
    {
        IsEditMode = isEditMode;
    }

    /// <summary>
    /// The catalog selections are assigned through their backing fields, so their setters and
    /// change notifications do not run here. A stored code not found in its catalog leaves that
    /// selection null, which IsValid treats as missing.
    /// </summary>
    public static AgregarProveedorViewModel ForEdit(ProveedorRow row)
        => new(isEditMode: true)
        {
            Nombre = row.Nombre,
            Nit    = row.Nit,
            Nrc    = row.Nrc,
            Dui                    = row.Dui,
            EsSujetoExcluido       = row.EsSujetoExcluido,
            EsCombustibleExento    = row.EsCombustibleExento,
            _selectedTipoOperacion = FindItem(ProveedorCatalogos.TiposOperacion, row.TipoOperacion),
            _selectedClasificacion = FindItem(ProveedorCatalogos.Clasificaciones, row.Clasificacion),
            _selectedSector        = FindItem(ProveedorCatalogos.Sectores,        row.Sector),
            _selectedTipoCostoGasto= FindItem(ProveedorCatalogos.TiposCostoGasto, row.TipoCostoGasto),
        };

    /// <summary>
    /// Returns null when no item has the code, including code 0.
    /// </summary>
    private static CatalogItem? FindItem(IReadOnlyList<CatalogItem> list, int code)
        => list.FirstOrDefault(x => x.Code == code);

    public string Nombre
    {
        get => _nombre;
        set { this.RaiseAndSetIfChanged(ref _nombre, value); this.RaisePropertyChanged(nameof(IsValid)); }
    }

    public string? Nit
    {
        get => _nit;
        set { this.RaiseAndSetIfChanged(ref _nit, value); this.RaisePropertyChanged(nameof(IsValid)); }
    }

    public string? Nrc
    {
        get => _nrc;
        set { this.RaiseAndSetIfChanged(ref _nrc, value); this.RaisePropertyChanged(nameof(IsValid)); }
    }

    public CatalogItem? SelectedTipoOperacion
    {
        get => _selectedTipoOperacion;
        set { this.RaiseAndSetIfChanged(ref _selectedTipoOperacion, value); this.RaisePropertyChanged(nameof(IsValid)); }
    }

    public CatalogItem? SelectedClasificacion
    {
        get => _selectedClasificacion;
        set { this.RaiseAndSetIfChanged(ref _selectedClasificacion, value); this.RaisePropertyChanged(nameof(IsValid)); }
    }

    public CatalogItem? SelectedSector
    {
        get => _selectedSector;
        set { this.RaiseAndSetIfChanged(ref _selectedSector, value); this.RaisePropertyChanged(nameof(IsValid)); }
    }

    public CatalogItem? SelectedTipoCostoGasto
    {
        get => _selectedTipoCostoGasto;
        set { this.RaiseAndSetIfChanged(ref _selectedTipoCostoGasto, value); this.RaisePropertyChanged(nameof(IsValid)); }
    }

    /// <summary>
    /// Does not take part in validation, so only its own change is raised.
    /// </summary>
    public bool EsCombustibleExento
    {
        get => _esCombustibleExento;
        set => this.RaiseAndSetIfChanged(ref _esCombustibleExento, value);
    }

    /// <summary>
    /// Switching this changes which identity field is required, so the hint text is refreshed as
    /// well.
    /// </summary>
    public bool EsSujetoExcluido
    {
        get => _esSujetoExcluido;
        set { this.RaiseAndSetIfChanged(ref _esSujetoExcluido, value); this.RaisePropertyChanged(nameof(IsValid)); this.RaisePropertyChanged(nameof(ValidationHint)); }
    }

    public string? Dui
    {
        get => _dui;
        set { this.RaiseAndSetIfChanged(ref _dui, value); this.RaisePropertyChanged(nameof(IsValid)); }
    }

    public string ValidationHint => EsSujetoExcluido
        ? "Campos obligatorios (*): Nombre, NIT o DUI, y los 4 campos de clasificación."
        : "Campos obligatorios (*): Nombre, NIT o NRC, y los 4 campos de clasificación.";

    /// <summary>
    /// Needs a non-blank name, an identity field, and a non-zero code in all four selections. The
    /// identity field is NIT or DUI when EsSujetoExcluido is set, and NIT or NRC otherwise: a
    /// sujeto excluido with only an NRC is invalid. A null selection counts as code 0.
    /// </summary>
    public bool IsValid =>
        !string.IsNullOrWhiteSpace(Nombre) &&
        (EsSujetoExcluido
            ? !string.IsNullOrWhiteSpace(Nit) || !string.IsNullOrWhiteSpace(Dui)
            : !string.IsNullOrWhiteSpace(Nit) || !string.IsNullOrWhiteSpace(Nrc)) &&
        (_selectedTipoOperacion?.Code    ?? 0) != 0 &&
        (_selectedClasificacion?.Code    ?? 0) != 0 &&
        (_selectedSector?.Code           ?? 0) != 0 &&
        (_selectedTipoCostoGasto?.Code   ?? 0) != 0;

    public IReadOnlyList<CatalogItem> TiposOperacion    => ProveedorCatalogos.TiposOperacion;
    public IReadOnlyList<CatalogItem> Clasificaciones   => ProveedorCatalogos.Clasificaciones;
    public IReadOnlyList<CatalogItem> Sectores          => ProveedorCatalogos.Sectores;
    public IReadOnlyList<CatalogItem> TiposCostoGasto   => ProveedorCatalogos.TiposCostoGasto;

    /// <summary>
    /// Trims the text, turns blank optional fields into null and an unselected catalog into code 0,
    /// so a row is built even when IsValid is false.
    /// </summary>
    public ProveedorRow BuildRow() => new()
    {
        Nombre             = Nombre.Trim(),
        Nit                = NullIfEmpty(Nit),
        Nrc                = NullIfEmpty(Nrc),
        Dui                = NullIfEmpty(Dui),
        EsSujetoExcluido   = EsSujetoExcluido,
        TipoOperacion      = _selectedTipoOperacion?.Code    ?? 0,
        Clasificacion      = _selectedClasificacion?.Code    ?? 0,
        Sector             = _selectedSector?.Code           ?? 0,
        TipoCostoGasto     = _selectedTipoCostoGasto?.Code   ?? 0,
        EsCombustibleExento = _esCombustibleExento
    };

    /// <summary>
    /// Null, empty or whitespace-only input all give null; any other input comes back trimmed.
    /// </summary>
    private static string? NullIfEmpty(string? value)
    {
        var t = value?.Trim();
        return string.IsNullOrEmpty(t) ? null : t;
    }
}
