using ValmeDex.Modules.JsonProcessor.Models.Catalogo;

namespace ValmeDex.Modules.JsonProcessor.Contracts;

/// <summary>
/// Client catalogue of the sales, with the company's own operation and income types that the
/// FCF rows use for every document.
/// </summary>
public interface IClienteCatalog
{
    int TipoOperacion { get; }
    int TipoIngreso { get; }

    ClienteEntry? BuscarPorNit(string nit);
    ClienteEntry? BuscarPorNrc(string nrc);
}
