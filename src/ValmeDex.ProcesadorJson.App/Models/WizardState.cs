using System.Collections.ObjectModel;
using ValmeDex.Modules.JsonProcessor.Models;

namespace ValmeDex.ProcesadorJson.App.Models;

/// <summary>
/// Top-level processing mode selected in Step 1.
/// </summary>
public enum ModoProcesamiento
{
	SoloCompras,
	SoloVentas,
	Ambos
}

/// <summary>
/// Single source of truth holding everything captured across the wizard
/// steps. Mutated by ViewModels and consumed by
/// <see cref="Services.ProcessorAdapter"/> at processing time.
/// </summary>
public class WizardState
{
	public ModoProcesamiento Modo { get; set; } = ModoProcesamiento.SoloCompras;

	// Step 1 — Proveedores
	public int PeriodoMes { get; set; } = DateTime.Now.Month;
	public int PeriodoAnio { get; set; } = DateTime.Now.Year;
	public ObservableCollection<ProveedorRow> Proveedores { get; } = new();
	public string ProveedoresFileName { get; set; } = string.Empty;
	public List<string> ImportErrors { get; set; } = new();

	// Step 1 — Contribuyente (who owns the JSON files)
	public ContribuyenteInfo Contribuyente { get; } = new();

	// Step 2 — Clientes
	public ObservableCollection<ClienteRow> Clientes { get; } = new();
	public string ClientesFileName { get; set; } = string.Empty;

	// Paso 3 — Ventas + Opciones (NIT/NRC, TipoOperacion, TipoIngreso)
	public ClienteInfo? Cliente { get; set; }

	// Paso 4 — Procesamiento
	public byte[]? ZipContent { get; set; }
	public string JsonSourceDisplayName { get; set; } = string.Empty;
	public int JsonFileCount { get; set; }
	public ProcessResult? ProcessResult { get; set; }

	/// <summary>
	/// Collections are cleared, not replaced, so existing bindings and subscriptions stay attached.
	/// ImportErrors is cleared in whatever list instance it currently holds.
	/// </summary>
	public void Reset()
	{
		Modo = ModoProcesamiento.SoloCompras;
		PeriodoMes = DateTime.Now.Month;
		PeriodoAnio = DateTime.Now.Year;
		Proveedores.Clear();
		ProveedoresFileName = string.Empty;
		ImportErrors.Clear();

		Contribuyente.Nombre = string.Empty;
		Contribuyente.Nit = string.Empty;
		Contribuyente.Nrc = null;

		Cliente = null;
		Clientes.Clear();
		ClientesFileName = string.Empty;

		ZipContent = null;
		JsonSourceDisplayName = string.Empty;
		JsonFileCount = 0;
		ProcessResult = null;
	}
}
