using System.ComponentModel;
using ValmeDex.Modules.JsonProcessor.Models.Catalogo;

namespace ValmeDex.ProcesadorJson.App.Models;

/// <summary>
/// A row in the proveedores DataGrid (Paso 1) — mapped from/to
/// <see cref="ProveedorEntry"/>.
/// </summary>
public class ProveedorRow : INotifyPropertyChanged
{
	public string? Nit
	{
		get => _nit;
		set { _nit = value; OnPropertyChanged(); Validate(); }
	}

	public string? Nrc
	{
		get => _nrc;
		set { _nrc = value; OnPropertyChanged(); Validate(); }
	}

	public string Nombre
	{
		get => _nombre;
		set { _nombre = value; OnPropertyChanged(); Validate(); }
	}

	public int TipoOperacion
	{
		get => _tipoOperacion;
		// The Desc properties are computed, so each coded setter also raises its Desc name to
		// refresh the grid cell.
		set { _tipoOperacion = value; OnPropertyChanged(); OnPropertyChanged(nameof(TipoOperacionDesc)); }
	}
	public int Clasificacion
	{
		get => _clasificacion;
		set { _clasificacion = value; OnPropertyChanged(); OnPropertyChanged(nameof(ClasificacionDesc)); }
	}
	public int Sector
	{
		get => _sector;
		set { _sector = value; OnPropertyChanged(); OnPropertyChanged(nameof(SectorDesc)); }
	}
	public int TipoCostoGasto
	{
		get => _tipoCostoGasto;
		set { _tipoCostoGasto = value; OnPropertyChanged(); OnPropertyChanged(nameof(TipoCostoGastoDesc)); }
	}

	/// <summary>Human-readable labels for the grid's coded columns.</summary>
	public string TipoOperacionDesc
		=> ProveedorCatalogos.LabelOf(ProveedorCatalogos.TiposOperacion, TipoOperacion);

	public string ClasificacionDesc
		=> ProveedorCatalogos.LabelOf(ProveedorCatalogos.Clasificaciones, Clasificacion);

	public string SectorDesc
		=> ProveedorCatalogos.LabelOf(ProveedorCatalogos.Sectores, Sector);

	public string TipoCostoGastoDesc
		=> ProveedorCatalogos.LabelOf(ProveedorCatalogos.TiposCostoGasto, TipoCostoGasto);

	public string? Dui
	{
		get => _dui;
		set { _dui = value; OnPropertyChanged(); Validate(); }
	}

	public bool EsCombustibleExento
	{
		get => _esCombustibleExento;
		set { _esCombustibleExento = value; OnPropertyChanged(); }
	}

	public bool EsSujetoExcluido
	{
		get => _esSujetoExcluido;
		set { _esSujetoExcluido = value; OnPropertyChanged(); Validate(); }
	}

	/// <summary>
	/// A row made with new() and no setter calls stays unflagged even though Nombre is empty,
	/// because only setters run Validate.
	/// </summary>
	public bool HasValidationError
	{
		get => _hasValidationError;
		private set { _hasValidationError = value; OnPropertyChanged(); }
	}

	public string ValidationError
	{
		get => _validationError;
		private set { _validationError = value; OnPropertyChanged(); }
	}

	/// <summary>Optional source row (Excel) used only for debug logs.</summary>
	public int SourceRow { get; init; }

	/// <summary>
	/// Only the Nit, Nrc, Nombre, Dui and EsSujetoExcluido setters rerun this method. Rows with an error
	/// are left out of the supplier catalog. The name is checked first, then the ID rule for the
	/// subject type. For example, an excluded subject with only a DUI passes, but a regular
	/// supplier with only a DUI fails with "Se requiere NIT o NRC".
	/// </summary>
	private void Validate()
	{
		if (string.IsNullOrWhiteSpace(Nombre))
		{
			HasValidationError = true;
			ValidationError = "El nombre es requerido.";
			return;
		}

		if (EsSujetoExcluido)
		{
			if (string.IsNullOrWhiteSpace(Nit) && string.IsNullOrWhiteSpace(Dui))
			{
				HasValidationError = true;
				ValidationError = "Para sujeto excluido se requiere NIT o DUI.";
				return;
			}
		}
		else
		{
			if (string.IsNullOrWhiteSpace(Nit) && string.IsNullOrWhiteSpace(Nrc))
			{
				HasValidationError = true;
				ValidationError = "Se requiere NIT o NRC.";
				return;
			}
		}

		// Each call overwrites the previous result, so fixing a field clears a stale message.
		HasValidationError = false;
		ValidationError = string.Empty;
	}

	/// <summary>Returns the entry the module catalog consumes.</summary>
	public ProveedorEntry ToEntry() => new()
	{
		Nit      = Nit,
		Nrc      = Nrc,
		Nombre   = Nombre,
		TipoOperacion = TipoOperacion,
		Clasificacion = Clasificacion,
		Sector    = Sector,
		TipoCostoGasto = TipoCostoGasto,
		Dui       = Dui,
		EsCombustibleExento = EsCombustibleExento,
		EsSujetoExcluido    = EsSujetoExcluido,
	};

	/// <summary>
	/// The last setter that validates runs after all the IDs and the subject type are set, so the
	/// row's flag reflects the whole entry.
	/// </summary>
	public static ProveedorRow FromEntry(ProveedorEntry entry, int sourceRow = 0) => new()
	{
		SourceRow = sourceRow,
		Nit      = entry.Nit,
		Nrc      = entry.Nrc,
		Nombre   = entry.Nombre,
		TipoOperacion = entry.TipoOperacion,
		Clasificacion = entry.Clasificacion,
		Sector    = entry.Sector,
		TipoCostoGasto = entry.TipoCostoGasto,
		Dui       = entry.Dui,
		EsCombustibleExento = entry.EsCombustibleExento,
		EsSujetoExcluido    = entry.EsSujetoExcluido,
	};

	public event PropertyChangedEventHandler? PropertyChanged;

	private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? name = null)
		=> PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

	private string? _nit;
	private string? _nrc;
	private string  _nombre = string.Empty;
	private int     _tipoOperacion;
	private int     _clasificacion;
	private int     _sector;
	private int     _tipoCostoGasto;
	private string? _dui;
	private bool    _esCombustibleExento;
	private bool    _esSujetoExcluido;
	private bool    _hasValidationError;
	private string  _validationError = string.Empty;
}
