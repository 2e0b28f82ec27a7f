using ValmeDex.Modules.JsonProcessor.Models.Catalogo;

namespace ValmeDex.Modules.JsonProcessor.Contracts;

/// <summary>
/// Supplier catalogue of the purchases. Each lookup returns null when nothing matches.
/// </summary>
public interface IProveedorCatalog
{
    ProveedorEntry? BuscarPorNrc(string nrc);
    ProveedorEntry? BuscarPorNit(string nit);
}
