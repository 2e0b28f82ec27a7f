namespace ValmeDex.Modules.JsonProcessor.Services.Excel;

public sealed class ClienteExcelResult
{
    /// <summary>NIT de empresa (fila 2, col C). Usado para línea 1 del header.</summary>
    public string EmpresaNit { get; init; } = string.Empty;

    /// <summary>Nombre de empresa (fila 2, col A).</summary>
    public string EmpresaNombre { get; init; } = string.Empty;

    /// <summary>NRC de cuenta contable del cliente (fila 2, col B). Opcional.</summary>
    public string? EmpresaNrc { get; init; }

    // ── Catálogo de ventas FCF ───────────────────────────────────────────────

    /// <summary>TipoOperacion para FCF (fila 2, col D). Solo aplica modo Venta FCF.</summary>
    public int TipoOperacionFcf { get; init; }

    /// <summary>TipoIngreso para FCF (fila 2, col E). Solo aplica modo Venta FCF.</summary>
    public int TipoIngresoFcf { get; init; }

    // ── Errores ──────────────────────────────────────────────────────────────

    public IReadOnlyList<string> Errors { get; init; } = [];
    /// <summary>
    /// Set to true by any error, including a type-code parse error on an otherwise complete row.
    /// </summary>
    public bool HasErrors => Errors.Count > 0;


    /// <summary>
    /// Success also requires a NIT, so a default instance with no errors still counts as a failure.
    /// </summary>
    public bool Success => !HasErrors && !string.IsNullOrEmpty(EmpresaNit);
}
