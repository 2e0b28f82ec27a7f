namespace ValmeDex.ProcesadorJson.App.Models;

/// <summary>
/// Value sets for the fiscal processing combos. Code 0 = "— ninguno —":
/// a valid business selection.
/// </summary>
public static class ProveedorCatalogos
{
	/// <summary>
	/// Every list has a code 0 entry for the combos; LabelOf still gives a blank for 0.
	/// </summary>
	public static readonly IReadOnlyList<CatalogItem> TiposOperacion =
	[
		new CatalogItem(0, "— ninguno —"),
		new CatalogItem(1, "Gravada"),
		new CatalogItem(2, "No Gravada"),
		new CatalogItem(3, "Excluido o no Constituye Renta"),
		new CatalogItem(4, "Mixta"),
	];

	public static readonly IReadOnlyList<CatalogItem> Clasificaciones =
	[
		new CatalogItem(0, "— ninguno —"),
		new CatalogItem(1, "Costo"),
		new CatalogItem(2, "Gasto"),
	];

	public static readonly IReadOnlyList<CatalogItem> Sectores =
	[
		new CatalogItem(0, "— ninguno —"),
		new CatalogItem(1, "Industria"),
		new CatalogItem(2, "Comercio"),
		new CatalogItem(3, "Agropecuaria"),
		new CatalogItem(4, "Servicios, Profesiones, Artes y oficios"),
	];

	public static readonly IReadOnlyList<CatalogItem> TiposCostoGasto =
	[
		new CatalogItem(0, "— ninguno —"),
		new CatalogItem(1, "Gasto de Venta sin Donación"),
		new CatalogItem(2, "Gasto de Administración sin Donación"),
		new CatalogItem(3, "Gasto Financiero sin Donación"),
		new CatalogItem(4, "Gasto de Venta con Donación"),
		new CatalogItem(5, "Gasto de Administración con Donación"),
		new CatalogItem(6, "Gasto Financiero con Donación"),
		new CatalogItem(7, "Costo Artículos Producidos/Comprados Importaciones/Internaciones"),
		new CatalogItem(8, "Costo Artículos Producidos/Comprados Interno"),
		new CatalogItem(9, "Costo Indirectos de Fabricación"),
		new CatalogItem(10, "Mano de Obra"),
		new CatalogItem(11, "Operaciones informadas en más de 1 anexo"),
		new CatalogItem(12, "Excepciones"),
	];

	/// <summary>Descripcion for a code; empty when 0/unset so the cell stays blank.</summary>
	public static string LabelOf(IReadOnlyList<CatalogItem> catalog, int code)
	{
		// Code 0 is "— ninguno —" in every list, so it is answered before the lookup.
		if (code == 0) return "";
		// The first item with a matching code wins.
		foreach (var item in catalog)
			if (item.Code == code) return item.Label;
		// This is reached only for codes that are not in the list. For example, TipoCostoGasto 13
		// shows "13".
		return code.ToString();
	}
}
