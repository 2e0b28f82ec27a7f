using System.Text.Json;
using ValmeDex.Modules.JsonProcessor.Contracts;
using ValmeDex.Modules.JsonProcessor.Models.Catalogo;
using ValmeDex.Modules.JsonProcessor.Models.Csv;
using ValmeDex.Modules.JsonProcessor.Models.Dte;

namespace ValmeDex.Modules.JsonProcessor.Services.Processors;

/// <summary>
/// DTE Tipo 14 — Factura de Sujeto Excluido, which the company issues when it buys from a person
/// or company without NRC. One row of the F07 annex of purchases from excluded subjects.
/// </summary>
public class Dte14Processor : IDteProcessor
{
    public string TipoDte => "14";
    public string DteVersion => "1";
    public string OutputVersion => "1";

    /// <summary>
    /// The row is built from the excluded subject and the summary, so both are required.
    /// </summary>
    public bool IsCompatible(DteDocument documento, JsonElement rawDocument) =>
        documento.SujetoExcluido != null && documento.Resumen != null;

    public IEnumerable<CsvContribucion> Procesar(DteDocument documento, JsonElement rawDocument, IProveedorCatalog proveedorCatalog)
    {
        var advertencias = new List<string>();

        yield return new CsvContribucion
        {
            NombreCsv = "ANEXO DE COMPRAS SUJETO EXCLUIDO.csv",
            Fila = BuildAnexoSujetoExcluidoRow(documento, proveedorCatalog, advertencias),
            Advertencias = advertencias
        };
    }

    private static string BuildAnexoSujetoExcluidoRow(DteDocument doc, IProveedorCatalog catalogo, List<string> advertencias)
    {
        var id = doc.Identificacion;
        var sujeto = doc.SujetoExcluido!;
        var re = doc.Resumen;

        // DUI (tipoDocumento 13) is code 2 of the annex; a NIT (36) is code 1.
        var tipoDocumento = sujeto.TipoDocumento == "13" ? "2" : "1";
        var numDocumento = sujeto.NumDocumento?.Replace("-", "") ?? string.Empty;

        // The catalogue is searched by NIT, which also finds a supplier by its DUI.
        ProveedorEntry? proveedor = string.IsNullOrEmpty(sujeto.NumDocumento)
            ? null
            : catalogo.BuscarPorNit(sujeto.NumDocumento);

        string tipoOp, clasificacion, sector, tipoCostoGasto;
        if (proveedor != null)
        {
            tipoOp = proveedor.TipoOperacion.ToString();
            clasificacion = proveedor.Clasificacion.ToString();
            sector = proveedor.Sector.ToString();
            tipoCostoGasto = proveedor.TipoCostoGasto.ToString();
        }
        else
        {
            advertencias.Add($"Sujeto excluido {sujeto.NumDocumento} no encontrado en el catálogo de proveedores. " +
                "Campos ISR (Tipo Operación, Clasificación, Sector, Tipo Costo/Gasto) se dejarán vacíos.");
            tipoOp = clasificacion = sector = tipoCostoGasto = string.Empty;
        }

        return string.Join(";",
            new[]
            {
                tipoDocumento,                                           // Tipo de documento: 1 NIT, 2 DUI
                numDocumento,                                            // NIT o DUI sin guiones
                Dte03Processor.SanitizarNombre(sujeto.Nombre),           // Nombre del sujeto excluido
                Dte03Processor.ParseFecha(id.FecEmi),                    // Fecha dd/mm/aaaa
                doc.GetSello().Replace("-", "").ToUpper(),               // Serie: sello recibido
                id.CodigoGeneracion.Replace("-", "").ToUpper(),          // Número de documento
                Dte03Processor.FormatDecimal(re.TotalCompra),            // Monto de la operación
                Dte03Processor.FormatDecimal(re.IvaRete1),               // Retención IVA 13%
                tipoOp,                                                  // Tipo de operación
                clasificacion,                                           // Clasificación
                sector,                                                  // Sector
                tipoCostoGasto,                                          // Tipo costo/gasto
                "5"                                                      // Número del anexo
            });
    }
}
