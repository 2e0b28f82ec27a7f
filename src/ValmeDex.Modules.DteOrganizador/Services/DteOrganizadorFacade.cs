/*
 * Sorts the JSON documents of a ZIP archive into a new ZIP laid out as entity folder, then a
 * period cut from the issue date field, then a document type folder. Organizar filters the entries
 * and hands each one to ProcessEntry. ProcessEntry reads a few fields through ParseDteMinimo,
 * builds the path with ResolveEntityFolder and writes the text with CopyEntry. During one call, a
 * dictionary shared by all entries maps each party identifier to the folder name first built for
 * it. Documents that cannot be parsed go under "Sin clasificar", and the counts, the errors and
 * the folders found are collected in the result.
 */
using ValmeDex.Modules.DteOrganizador.Contracts;
using ValmeDex.Modules.DteOrganizador.Models;
using ValmeDex.Modules.DteOrganizador.Models.Dte;
using Microsoft.Extensions.Logging;
using System.IO.Compression;
using System.Text.Json;

namespace ValmeDex.Modules.DteOrganizador.Services;

public class DteOrganizadorFacade : IDteOrganizadorFacade
{
    /// <summary>
    /// Maps a document type code to its folder label, for example "03" to "CCF". Codes not listed
    /// fall back to "DTE-" plus the code in ProcessEntry.
    /// </summary>
    private static readonly Dictionary<string, string> TipoDteLabels = new(StringComparer.OrdinalIgnoreCase)
    {
        ["01"] = "FCF",
        ["03"] = "CCF",
        ["05"] = "NC",
        ["06"] = "ND",
        ["07"] = "Retención",
        ["09"] = "Liquidación",
        ["11"] = "Exportación",
        ["14"] = "Sujeto Excluido"
    };

    private readonly ILogger<DteOrganizadorFacade> _logger;

    public DteOrganizadorFacade(ILogger<DteOrganizadorFacade> logger)
    {
        _logger = logger;
    }

    public OrganizadorResult Organizar(byte[] zipContent, OrganizadorOptions options, Action<int>? onProgress = null)
    {
        OrganizadorResult result = new();

        // Shared by every entry of this call so that one party always lands in one folder. Keys
        // are compared ignoring case.
        Dictionary<string, string> idToFolder = new(StringComparer.OrdinalIgnoreCase);

        try
        {
            using MemoryStream inputStream = new(zipContent);

            using ZipArchive inputZip = new(inputStream, ZipArchiveMode.Read);

            // Keeps file entries only, skipping directory markers and "._" metadata files. The
            // ".json" check ignores case.
            List<ZipArchiveEntry> jsonEntries = inputZip.Entries
                .Where(e => !e.FullName.EndsWith('/') && !e.FullName.EndsWith('\\'))
                .Where(e => e.Name.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
                .Where(e => !e.Name.StartsWith("._", StringComparison.Ordinal))
                .ToList();

            result.Resumen.TotalArchivos = jsonEntries.Count;

            using MemoryStream outputStream = new();

            // leaveOpen keeps outputStream usable after the archive is disposed, which is needed
            // to read the finished bytes.
            using (ZipArchive outputZip = new(outputStream, ZipArchiveMode.Create, leaveOpen: true))
            {
                int processed = 0;

                foreach (ZipArchiveEntry entry in jsonEntries)
                {
                    ProcessEntry(entry, outputZip, options, idToFolder, result);

                    // Reports the running count after each entry, from 1 up to TotalArchivos.
                    onProgress?.Invoke(++processed);
                }
            }

            // Taken only after the archive's using block ends, because disposing the archive is
            // what writes the remaining ZIP structure into the stream.
            result.ZipContent = outputStream.ToArray();

            // The distinct folder names created, sorted ordinally.
            result.Resumen.EntidadesEncontradas =
                idToFolder.Values.Order().ToList();

            result.Success = true;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error fatal al organizar ZIP");

            // Reached when the input is not a readable ZIP or some other error escapes the loop,
            // so the result is not successful.
            result.Success = false;

            result.Errores.Add($"Error al procesar el ZIP: {ex.Message}");
        }

        return result;
    }

    /// <summary>
    /// Catches its own errors so that one bad document is logged, counted as unclassified and the
    /// loop moves on.
    /// </summary>
    private void ProcessEntry(ZipArchiveEntry entry, ZipArchive outputZip, OrganizadorOptions options, Dictionary<string, string> idToFolder, OrganizadorResult result)
    {
        try
        {
            using Stream s = entry.Open();
            using StreamReader sr = new(s);

            string json = sr.ReadToEnd();

            DteMinimo? dte = ParseDteMinimo(json);

            if (dte is null)
            {
                // Only the entry's file name is kept, so its folder path in the source archive is
                // dropped.
                CopyEntry(outputZip, $"Sin clasificar/{entry.Name}", json);
                result.Resumen.SinClasificar++;
                return;
            }

            string entityFolder = ResolveEntityFolder(dte, options, idToFolder);

            // Takes the first seven characters of the issue date field, and uses the whole value
            // when it is shorter.
            string period = dte.FecEmi.Length >= 7
                ? dte.FecEmi[..7]
                : dte.FecEmi;

            string typeFolder =
                TipoDteLabels.TryGetValue(dte.TipoDte, out string? label)
                    ? label
                    : $"DTE-{dte.TipoDte}";

            // For example: "NRC 123 - X/" + period + "/CCF/" + the file name.
            string path = $"{entityFolder}/{period}/{typeFolder}/{entry.Name}";

            CopyEntry(outputZip, path, json);

            result.Resumen.Organizados++;
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Error al procesar entrada {Entry}", entry.FullName);

            result.Errores.Add($"{entry.Name}: {ex.Message}");
            result.Resumen.SinClasificar++;
        }
    }

    /// <summary>
    /// Uses the issuer or the receiver depending on the mode. The issuer has no DUI, so it never
    /// gets a DUI folder.
    /// </summary>
    private static string ResolveEntityFolder(DteMinimo dte, OrganizadorOptions options, Dictionary<string, string> idToFolder)
    {
        PartyInfo party = options.ModoOrganizacion == ModoOrganizacion.PorEmisor
            ? new PartyInfo(dte.EmisorNrc, dte.EmisorNit, null, dte.EmisorNombre)
            : new PartyInfo(dte.ReceptorNrc, dte.ReceptorNit, dte.ReceptorNumDocumento, dte.ReceptorNombre);

        (string key, string idFolder) = ResolveIdentifier(party);

        // Only the first name seen for a key is used. Later documents with the same identifier but
        // a different name reuse that folder.
        if (!idToFolder.TryGetValue(key, out string? folder))
        {
            // An empty or missing name gives, for example, "NRC 123 - Sin nombre".
            string displayName = string.IsNullOrWhiteSpace(party.Nombre)
                ? "Sin nombre"
                : SanitizeFolderName(party.Nombre);

            folder = $"{idFolder} - {displayName}";

            idToFolder[key] = folder;
        }

        return folder;
    }

    /// <summary>
    /// The identifier is chosen in the order NRC, then NIT, then DUI, each trimmed. The folder name
    /// holds no colon and the identifier is cleaned like a party's name. A party with none of them
    /// falls into one shared folder.
    /// </summary>
    private static (string Key, string Folder) ResolveIdentifier(PartyInfo party)
    {
        if (!string.IsNullOrWhiteSpace(party.Nrc))
        {
            // The prefix in the key keeps an NRC and a NIT with the same digits apart. A value
            // made only of whitespace counts as absent.
            return ($"NRC:{party.Nrc.Trim()}", $"NRC {SanitizeFolderName(party.Nrc)}");
        }

        if (!string.IsNullOrWhiteSpace(party.Nit))
        {
            return ($"NIT:{party.Nit.Trim()}", $"NIT {SanitizeFolderName(party.Nit)}");
        }

        if (!string.IsNullOrWhiteSpace(party.Dui))
        {
            return ($"DUI:{party.Dui.Trim()}", $"DUI {SanitizeFolderName(party.Dui)}");
        }

        return ("Sin Identificación", "Sin Identificación");
    }

    /// <summary>
    /// Returns null, so the document goes to "Sin clasificar", when "identificacion" is missing or
    /// lacks a non-blank tipoDte or fecEmi. Invalid JSON, a root that is not an object, or a
    /// non-string field value throws, and the catch turns that into null too.
    /// </summary>
    private static DteMinimo? ParseDteMinimo(string json)
    {
        try
        {
            using JsonDocument doc = JsonDocument.Parse(json);

            JsonElement root = doc.RootElement;

            if (!root.TryGetProperty("identificacion", out JsonElement id))
            {
                return null;
            }

            string tipoDte = GetString(id, "tipoDte");
            string fecEmi = GetString(id, "fecEmi");

            if (string.IsNullOrWhiteSpace(tipoDte) ||
                string.IsNullOrWhiteSpace(fecEmi))
            {
                return null;
            }

            (string emisorNrc, string emisorNit, string emisorNombre) = ReadEmisor(root);

            (string receptorNrc, string receptorNit, string receptorNumDocumento, string receptorNombre) = ReadReceptor(root);

            return new DteMinimo(
                tipoDte,
                fecEmi,
                emisorNrc,
                emisorNit,
                emisorNombre,
                receptorNrc,
                receptorNit,
                receptorNumDocumento,
                receptorNombre);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// A missing "emisor" gives empty strings, which ResolveIdentifier treats as no identifier and
    /// which yield "Sin nombre".
    /// </summary>
    private static (string Nrc, string Nit, string Nombre) ReadEmisor(JsonElement root)
    {
        if (!root.TryGetProperty("emisor", out JsonElement em))
        {
            return ("", "", "");
        }

        return (GetString(em, "nrc"),
                GetString(em, "nit"),
                GetString(em, "nombre"));
    }

    private static (string Nrc, string Nit, string NumDocumento, string Nombre) ReadReceptor(JsonElement root)
    {
        if (!root.TryGetProperty("receptor", out JsonElement re))
        {
            return ("", "", "", "");
        }

        return (GetString(re, "nrc"),
                GetString(re, "nit"),
                GetString(re, "numDocumento"),
                GetString(re, "nombre"));
    }

    private static string GetString(JsonElement element, string propertyName)
    {
        // A property that is missing or is JSON null becomes "". Any other non-string kind throws,
        // and ParseDteMinimo catches it.
        return element.TryGetProperty(propertyName, out JsonElement value)
            ? value.GetString() ?? ""
            : "";
    }

    /// <summary>
    /// The text is written back through a StreamWriter with its default encoding, not copied as the
    /// original bytes. The writer is disposed before the entry stream, so it flushes first.
    /// </summary>
    private static void CopyEntry(ZipArchive zip, string fullPath, string content)
    {
        ZipArchiveEntry entry = zip.CreateEntry(fullPath, CompressionLevel.Optimal);

        using Stream stream = entry.Open();

        using StreamWriter writer = new(stream);

        writer.Write(content);
    }

    private static string SanitizeFolderName(string name)
    {
        char[] invalid = Path.GetInvalidFileNameChars();

        // Replaces characters the platform forbids in file names with '_', then trims spaces and
        // trailing dots. For example, "A/B." becomes "A_B".
        return new string(name.Select(c => invalid.Contains(c) ? '_' : c).ToArray()).Trim().TrimEnd('.');
    }

    /// <summary>
    /// Dui holds the receiver's numDocumento and is null for the issuer.
    /// </summary>
    private sealed record PartyInfo(string? Nrc, string? Nit, string? Dui, string? Nombre);
}
