namespace ValmeDex.Modules.DteOrganizador.Models;

/// <summary>
/// Which party of each document names its folder.
/// </summary>
public enum ModoOrganizacion
{
    PorReceptor,
    PorEmisor
}

public class OrganizadorOptions
{
    public ModoOrganizacion ModoOrganizacion { get; set; } = ModoOrganizacion.PorReceptor;
}
