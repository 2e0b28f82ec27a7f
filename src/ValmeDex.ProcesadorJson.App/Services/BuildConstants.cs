/*
 * Reads the UpdateUrl entry from the assembly's metadata attributes once, when the type
 * initializes; it is null when no such entry exists.
 */
using System.Linq;
using System.Reflection;

namespace ValmeDex.ProcesadorJson.App.Services;

public static class BuildConstants
{
    public static readonly string? UpdateUrl =
        typeof(BuildConstants).Assembly
            .GetCustomAttributes<AssemblyMetadataAttribute>()
            .FirstOrDefault(a => a.Key == "UpdateUrl")?.Value;
}
