using System.Text.Json.Serialization;

namespace ValmeDex.Modules.JsonProcessor.Models.Dte;

/// <summary>
/// Summary block of the document. Each type fills only some of these totals; a missing one reads
/// as 0.
/// </summary>
public class Resumen
{
    private List<Tributo> _tributos = new();

    [JsonPropertyName("totalNoSuj")]
    public decimal TotalNoSuj { get; set; }

    [JsonPropertyName("totalExenta")]
    public decimal TotalExenta { get; set; }

    [JsonPropertyName("totalGravada")]
    public decimal TotalGravada { get; set; }

    [JsonPropertyName("totalNoGravado")]
    public decimal TotalNoGravado { get; set; }

    [JsonPropertyName("descuGravada")]
    public decimal DescuGravada { get; set; }

    /// <summary>
    /// A JSON null, as invoices without taxes carry, reads as an empty list.
    /// </summary>
    [JsonPropertyName("tributos")]
    public List<Tributo> Tributos { get => _tributos; set => _tributos = value ?? new(); }

    [JsonPropertyName("ivaRete1")]
    public decimal IvaRete1 { get; set; }

    [JsonPropertyName("reteRenta")]
    public decimal ReteRenta { get; set; }

    [JsonPropertyName("montoTotalOperacion")]
    public decimal MontoTotalOperacion { get; set; }

    [JsonPropertyName("ivaPerci1")]
    public decimal IvaPerci1 { get; set; }

    [JsonPropertyName("totalSujetoRetencion")]
    public decimal TotalSujetoRetencion { get; set; }

    [JsonPropertyName("totalIVAretenido")]
    public decimal TotalIVAretenido { get; set; }

    /// <summary>Amount of the purchase of a DTE 14 (Factura de Sujeto Excluido).</summary>
    [JsonPropertyName("totalCompra")]
    public decimal TotalCompra { get; set; }
}

public class Tributo
{
    [JsonPropertyName("codigo")]
    public string Codigo { get; set; } = string.Empty;

    [JsonPropertyName("valor")]
    public decimal Valor { get; set; }
}
