/*
 * Reuses the CCF sales row building unchanged, only declaring DTE type 06 instead of 03.
 */
using ValmeDex.Modules.JsonProcessor.Contracts;

namespace ValmeDex.Modules.JsonProcessor.Services.Processors;

public class VentaCcfDte06Processor : VentaCcfProcessor
{
    public VentaCcfDte06Processor(IClienteCatalog clienteCatalog) : base(clienteCatalog) { }
    public override string TipoDte => "06";
}
