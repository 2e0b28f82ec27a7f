/*
 * Carries the few fields read from one JSON document that decide its target folder in the output
 * archive.
 */
namespace ValmeDex.Modules.DteOrganizador.Models.Dte;

internal record DteMinimo(
    string TipoDte,
    string FecEmi,
    string EmisorNrc,
    string EmisorNit,
    string EmisorNombre,
    string ReceptorNrc,
    string ReceptorNit,
    string ReceptorNumDocumento,
    string ReceptorNombre);
