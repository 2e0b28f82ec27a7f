/*
 * Carries the rows and error messages of a client import; any error message makes Success false.
 */
using System.Collections.Generic;
using ValmeDex.ProcesadorJson.App.Models;

namespace ValmeDex.ProcesadorJson.App.Services;

public sealed record DesktopClienteImportResult(
    IReadOnlyList<ClienteRow> ClienteRows,
    IReadOnlyList<string> Errors)
{
    public bool HasErrors => Errors.Count > 0;
    public bool Success => !HasErrors;
}
