using ValmeDex.Modules.DteOrganizador.Models;

namespace ValmeDex.Modules.DteOrganizador.Contracts;

/// <summary>
/// Sorts the DTE JSONs of a ZIP into folders by party, month and document type.
/// </summary>
public interface IDteOrganizadorFacade
{
    OrganizadorResult Organizar(byte[] zipContent, OrganizadorOptions options, Action<int>? onProgress = null);
}
