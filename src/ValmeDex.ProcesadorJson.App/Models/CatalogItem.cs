namespace ValmeDex.ProcesadorJson.App.Models;

/// <summary>
/// Code/label pair for a business selection list shown in the GUI.
/// Code 0 is valid and means "ninguno".
/// </summary>
public record CatalogItem(int Code, string Label)
{
	/// <summary>
	/// Controls that fall back to ToString show the label, not the record text.
	/// </summary>
	public override string ToString() => Label;
}
