namespace ValmeDex.Modules.JsonProcessor.Services.Processors;

/// <summary>
/// Procesador para DTE Tipo 05 — Nota de Crédito.
/// Reutiliza toda la lógica de Dte03Processor.
/// Override para publicar TipoDte = "05" en el enrutador.
/// </summary>
public class Dte05Processor : Dte03Processor
{
    /// <summary>
    /// Only the routing type changes; rows are built exactly as for type 03.
    /// </summary>
    public override string TipoDte => "05";
}
