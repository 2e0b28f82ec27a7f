using ValmeDex.Modules.JsonProcessor.Contracts;
using ValmeDex.Modules.JsonProcessor.Models.Catalogo;

namespace ValmeDex.Modules.JsonProcessor.Catalogs;

/// <summary>
/// Supplier catalogue over a list. A DUI serves as the NIT of a person, so BuscarPorNit also
/// finds a supplier by its DUI.
/// </summary>
public class InMemoryProveedorCatalog : IProveedorCatalog
{
    private readonly IReadOnlyList<ProveedorEntry> _entries;

    public InMemoryProveedorCatalog(IReadOnlyList<ProveedorEntry> entries) => _entries = entries;

    public ProveedorEntry? BuscarPorNrc(string nrc) => CatalogLookup.Find(_entries, nrc, e => e.Nrc);

    public ProveedorEntry? BuscarPorNit(string nit) =>
        CatalogLookup.Find(_entries, nit, e => e.Nit) ?? CatalogLookup.Find(_entries, nit, e => e.Dui);
}

internal static class CatalogLookup
{
    /// <summary>
    /// First entry whose identifier equals the one asked for, hyphens and surrounding spaces
    /// aside on both sides; a blank identifier matches nothing.
    /// </summary>
    public static T? Find<T>(IEnumerable<T> entries, string id, Func<T, string?> idOf) where T : class
    {
        var wanted = Normalize(id);
        if (wanted.Length == 0) return null;
        return entries.FirstOrDefault(e => Normalize(idOf(e)) == wanted);
    }

    internal static string Normalize(string? id) => (id ?? string.Empty).Replace("-", "").Trim();
}
