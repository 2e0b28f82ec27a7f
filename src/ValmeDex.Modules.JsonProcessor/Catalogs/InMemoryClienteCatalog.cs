/*
 * Answers client lookups by NIT or NRC over a fixed list through the shared CatalogLookup.Find. It
 * also carries the operation and income types given at construction, which apply to every document
 * rather than to one client.
 */
using ValmeDex.Modules.JsonProcessor.Contracts;
using ValmeDex.Modules.JsonProcessor.Models.Catalogo;

namespace ValmeDex.Modules.JsonProcessor.Catalogs;

/// <summary>
/// Client catalogue over a list, with the company's operation and income types.
/// </summary>
public class InMemoryClienteCatalog : IClienteCatalog
{
    private readonly IReadOnlyList<ClienteEntry> _entries;

    public InMemoryClienteCatalog(IReadOnlyList<ClienteEntry> entries, int tipoOperacion, int tipoIngreso)
    {
        _entries = entries;
        TipoOperacion = tipoOperacion;
        TipoIngreso = tipoIngreso;
    }

    public int TipoOperacion { get; }
    public int TipoIngreso { get; }

    /// <summary>
    /// The first matching entry wins, so duplicate NITs in the list resolve to the earlier entry.
    /// </summary>
    public ClienteEntry? BuscarPorNit(string nit) => CatalogLookup.Find(_entries, nit, e => e.Nit);

    public ClienteEntry? BuscarPorNrc(string nrc) => CatalogLookup.Find(_entries, nrc, e => e.Nrc);
}
