/*
 * Reads a ZIP of DTE JSON files, parses each one into a DteDocument and chooses one processor for
 * it, then writes the rows the processors return as the CSV entries of a new ZIP. Procesar drives
 * the loop, and ProcessEntry handles one entry and updates the shared ProcessResumen counters.
 * SelectProcessor filters the processors by type, the configured output version and compatibility.
 * When both a sale and a purchase processor accept a document, it decides by whether the issuer's
 * NIT or NRC matches the company's. A failure in one document marks only that document, while a
 * failure opening the input or building the output fails the whole run.
 */
using System.IO.Compression;
using System.Text;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using ValmeDex.Modules.JsonProcessor.Catalogs;
using ValmeDex.Modules.JsonProcessor.Contracts;
using ValmeDex.Modules.JsonProcessor.Models;
using ValmeDex.Modules.JsonProcessor.Models.Dte;
using ValmeDex.Modules.JsonProcessor.Options;

namespace ValmeDex.Modules.JsonProcessor.Services;

/// <summary>
/// Runs every DTE JSON of a ZIP through the processor of its type and gathers the rows of each
/// CSV file into the result ZIP.
/// </summary>
public class JsonProcessorFacade
{
    private readonly IProveedorCatalog _proveedorCatalog;
    private readonly List<IDteProcessor> _processors;
    private readonly JsonProcessorFacadeOptions _options;
    private readonly ILogger<JsonProcessorFacade> _logger;

    public JsonProcessorFacade(
        IProveedorCatalog proveedorCatalog,
        List<IDteProcessor> processors,
        JsonProcessorFacadeOptions options,
        ILogger<JsonProcessorFacade> logger)
    {
        _proveedorCatalog = proveedorCatalog;
        _processors = processors;
        _options = options;
        _logger = logger;
    }

    /// <summary>
    /// Success stays true when documents are skipped or fail; those show only in their
    /// DocumentoResult and the counters. It is false only when reading the ZIP or building the
    /// output throws.
    /// </summary>
    public ProcessResult Procesar(byte[] zipContent)
    {
        var result = new ProcessResult();

        try
        {
            // An input that is not a valid ZIP throws here and lands in the catch below, so no
            // documents are reported.
            using var inputStream = new MemoryStream(zipContent);
            using var inputZip = new ZipArchive(inputStream, ZipArchiveMode.Read);

            // Directory entries have an empty Name; "._" files are resource forks, not documents.
            var files = inputZip.Entries.Where(e => !string.IsNullOrEmpty(e.Name)).ToList();
            var jsonEntries = files
                .Where(e => e.Name.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
                .Where(e => !e.Name.StartsWith("._", StringComparison.Ordinal))
                .ToList();

            // TotalArchivosEnZip counts every non-directory entry, while JsonsEncontrados counts
            // only the entries that will be processed. For example, a ZIP with three JSONs, one
            // PDF and one "._a.json" gives 5 and 3.
            result.Resumen.TotalArchivosEnZip = files.Count;
            result.Resumen.JsonsEncontrados = jsonEntries.Count;

            // Rows per CSV name, in the order the names first appear.
            var csvs = new Dictionary<string, List<string>>();

            foreach (var entry in jsonEntries)
            {
                result.Documentos.Add(ProcessEntry(entry, csvs, result.Resumen));
            }

            // When no rows were produced, for example because every document was skipped, the
            // output is a ZIP with no entries and CsvGenerados is empty.
            result.ZipContent = BuildZip(csvs);
            result.Resumen.CsvGenerados = csvs.Keys.ToList();
            result.Success = true;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error fatal al procesar ZIP");
            result.Success = false;
            result.Errores.Add($"Error al procesar el ZIP: {ex.Message}");
        }

        return result;
    }

    private DocumentoResult ProcessEntry(ZipArchiveEntry entry, Dictionary<string, List<string>> csvs, ProcessResumen resumen)
    {
        // Name drops the folder, so files with the same name in different folders show the same
        // NombreArchivo; the warning log below uses FullName instead.
        var doc = new DocumentoResult { NombreArchivo = entry.Name };

        try
        {
            using var reader = new StreamReader(entry.Open());
            // The parsed JsonDocument keeps the raw element available to IsCompatible and Procesar
            // alongside the typed DteDocument. The using disposes it only after the processor has
            // run.
            using var json = JsonDocument.Parse(reader.ReadToEnd());
            var root = json.RootElement;
            // A JSON literal null deserializes to null and is reported as an error through this
            // exception.
            var dte = root.Deserialize<DteDocument>()
                ?? throw new JsonException("El documento está vacío.");

            // These fields are filled before a processor is chosen, so skipped documents and
            // documents whose processor throws still report their identity.
            doc.CodigoGeneracion = dte.Identificacion.CodigoGeneracion;
            doc.TipoDte = dte.Identificacion.TipoDte;
            doc.FechaEmision = dte.Identificacion.FecEmi;
            doc.NombreEmisor = dte.Emisor?.Nombre ?? string.Empty;

            var processor = SelectProcessor(dte, root);
            // Omitido means no processor accepted the document's type, output version and content;
            // it is counted apart from errors.
            if (processor is null)
            {
                doc.Estado = EstadoDocumento.Omitido;
                resumen.JsonsOmitidos++;
                return doc;
            }

            // Materialized first, so a processor that throws midway adds no rows.
            var contribuciones = processor.Procesar(dte, root, _proveedorCatalog).ToList();
            foreach (var c in contribuciones)
            {
                // Rows from every document that share a NombreCsv go into one list, in document
                // order and then contribution order, and each row becomes one line of that CSV.
                if (!csvs.TryGetValue(c.NombreCsv, out var rows))
                    csvs[c.NombreCsv] = rows = new List<string>();
                rows.Add(c.Fila);
                // The CSV name is added once per row, so a document with two rows for the same CSV
                // lists that name twice.
                doc.CsvContribuciones.Add(c.NombreCsv);
                doc.Advertencias.AddRange(c.Advertencias);
            }

            doc.Estado = EstadoDocumento.Procesado;
            resumen.JsonsProcesados++;
        }
        catch (Exception ex)
        {
            // Any exception from reading, parsing or the processor becomes ConError with its
            // message, so one bad file does not stop the rest of the ZIP.
            _logger.LogWarning(ex, "Error al procesar {Entry}", entry.FullName);
            doc.Estado = EstadoDocumento.ConError;
            doc.Error = ex.Message;
            resumen.JsonsConError++;
        }

        return doc;
    }

    /// <summary>
    /// The processor of the document's type and output version that accepts it. Where a sale and
    /// a purchase processor both accept it, the company's own documents are sales.
    /// </summary>
    private IDteProcessor? SelectProcessor(DteDocument dte, JsonElement root)
    {
        // Matching uses only TipoDte and OutputVersion; any check of the document's own version is
        // left to IsCompatible.
        var candidatos = _processors
            .Where(p => p.TipoDte == dte.Identificacion.TipoDte &&
                        p.OutputVersion == _options.OutputVersion &&
                        p.IsCompatible(dte, root))
            .ToList();

        // A tie is resolved only when the candidates include both modes; when several candidates
        // share one mode, the first registered one wins.
        if (candidatos.Select(p => p.Mode).Distinct().Count() > 1)
        {
            // Because both modes are present, First always finds a match. A document whose issuer
            // NIT is the company's goes to the Venta processor; any other document goes to the
            // Compra processor.
            var modo = EsDeLaEmpresa(dte.Emisor) ? ProcessorMode.Venta : ProcessorMode.Compra;
            return candidatos.First(p => p.Mode == modo);
        }

        return candidatos.FirstOrDefault();
    }

    private bool EsDeLaEmpresa(Emisor? emisor) =>
        MismoId(emisor?.Nit, _options.EmpresaNit) || MismoId(emisor?.Nrc, _options.EmpresaNrc);

    /// <summary>
    /// An identifier that is empty after normalising never matches. So an unset company NIT does
    /// not match an issuer without a NIT, while "0614-123" and " 0614123 " both become "0614123"
    /// and match.
    /// </summary>
    private static bool MismoId(string? a, string? b)
    {
        var x = CatalogLookup.Normalize(a);
        return x.Length > 0 && x == CatalogLookup.Normalize(b);
    }

    private static byte[] BuildZip(Dictionary<string, List<string>> csvs)
    {
        using var ms = new MemoryStream();
        // The central directory is written when the archive is disposed, before ToArray.
        using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, leaveOpen: true))
        {
            foreach (var (nombre, filas) in csvs)
            {
                // Each CSV is written as UTF-8 without a byte-order mark.
                using var writer = new StreamWriter(zip.CreateEntry(nombre).Open(), new UTF8Encoding(false));
                // Rows are joined with CRLF and no trailing line break, and no header row is added
                // here.
                writer.Write(string.Join("\r\n", filas));
            }
        }
        return ms.ToArray();
    }
}
