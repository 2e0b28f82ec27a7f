using System.ComponentModel;
using ValmeDex.Modules.JsonProcessor.Models.Catalogo;

namespace ValmeDex.ProcesadorJson.App.Models;

/// <summary>
/// Information about the customer used when processing sales.
/// TipoOperacion and TipoIngreso are selected via comboboxes and passed
/// to the client catalog.
/// </summary>
public class ClienteInfo
{
	/// <summary>
	/// ProcessorAdapter reads only TipoOperacion and TipoIngreso from this class. It passes them to
	/// the client catalog alongside the rows.
	/// </summary>
	public string EmpresaNit { get; set; } = string.Empty;
	public string EmpresaNombre { get; set; } = string.Empty;
	public string? EmpresaNrc { get; set; }

	/// <summary>1=Gravada, 2=No Gravada, 3=Excluido o no Constituye Renta, 4=Mixta</summary>
	public int TipoOperacion { get; set; }

	public int TipoIngreso { get; set; }
}

/// <summary>
/// A row in the Clientes DataGrid — mapped from/to
/// <see cref="ClienteEntry"/>, the entry consumed by
/// <c>InMemoryClienteCatalog</c>.
/// </summary>
public class ClienteRow : INotifyPropertyChanged
{
	/// <summary>
	/// Unlike ProveedorRow, this class has no validation, so every row reaches the client catalog.
	/// </summary>
	public string? Nit { get => _nit; set { _nit = value; OnPropertyChanged(); } }
	public string? Nrc { get => _nrc; set { _nrc = value; OnPropertyChanged(); } }
	public string Nombre { get => _nombre; set { _nombre = value; OnPropertyChanged(); } }

	public int TipoOperacion
	{
		get => _tipoOperacion;
		set { _tipoOperacion = value; OnPropertyChanged(); }
	}

	public int TipoIngreso
	{
		get => _tipoIngreso;
		set { _tipoIngreso = value; OnPropertyChanged(); }
	}

	/// <summary>
	/// Not copied by ToEntry. It defaults to 0 when FromEntry is called without a row number.
	/// </summary>
	public int SourceRow { get; init; }

	public ClienteEntry ToEntry() => new()
	{
		Nit      = Nit,
		Nrc      = Nrc,
		Nombre   = Nombre,
		TipoOperacion = TipoOperacion,
		TipoIngreso = TipoIngreso,
	};

	/// <summary>
	/// The initializer goes through the setters, so PropertyChanged fires during construction,
	/// before anyone can be subscribed.
	/// </summary>
	public static ClienteRow FromEntry(ClienteEntry entry, int sourceRow = 0) => new()
	{
		SourceRow = sourceRow,
		Nit      = entry.Nit,
		Nrc      = entry.Nrc,
		Nombre   = entry.Nombre,
		TipoOperacion = entry.TipoOperacion,
		TipoIngreso = entry.TipoIngreso,
	};

	public event PropertyChangedEventHandler? PropertyChanged;

	private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? name = null)
		=> PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

	private string? _nit;
	private string? _nrc;
	private string  _nombre = string.Empty;
	private int     _tipoOperacion;
	private int     _tipoIngreso;
}
