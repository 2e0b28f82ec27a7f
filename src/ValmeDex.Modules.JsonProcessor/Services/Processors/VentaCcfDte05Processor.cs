/*
 * Reuses the CCF sales row building unchanged, only declaring DTE type 05 instead of 03.
 */
using ValmeDex.Modules.JsonProcessor.Contracts;

namespace ValmeDex.Modules.JsonProcessor.Services.Processors;

public class VentaCcfDte05Processor : VentaCcfProcessor
{
    public VentaCcfDte05Processor(IClienteCatalog clienteCatalog) : base(clienteCatalog) { }
    public override string TipoDte => "05";
}
