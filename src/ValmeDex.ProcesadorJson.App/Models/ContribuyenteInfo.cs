namespace ValmeDex.ProcesadorJson.App.Models;

/// <summary>
/// The fiscal entity that owns the JSON files being processed.
/// </summary>
public class ContribuyenteInfo
{
	public string Nombre { get; set; } = string.Empty;
	/// <summary>
	/// A blank or whitespace value reaches the facade as a null NIT.
	/// </summary>
	public string Nit { get; set; } = string.Empty;
	public string? Nrc { get; set; }
}
