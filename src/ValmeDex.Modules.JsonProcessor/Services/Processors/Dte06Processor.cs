namespace ValmeDex.Modules.JsonProcessor.Services.Processors;

/// <summary>
/// Procesador para DTE Tipo 06 — Nota de Débito.
/// Mismo comportamiento que 03 (NO resta datos de DTE relacionado).
/// </summary>
public class Dte06Processor : Dte03Processor
{
    /// <summary>
    /// Only the routing type changes; amounts are taken as-is from this document.
    /// </summary>
    public override string TipoDte => "06";
}
