/*
 * Result shapes for a processing run. They carry a success flag, a summary of file counts and
 * generated CSV names, per-document outcomes with errors and warnings, global errors and optional
 * zip bytes.
 */
namespace ValmeDex.Modules.JsonProcessor.Models;

public class ProcessResult
{
    public bool Success { get; set; }
    public ProcessResumen Resumen { get; set; } = new();
    /// <summary>
    /// Every list property starts as an empty list, so callers can add to it without null checks.
    /// </summary>
    public List<DocumentoResult> Documentos { get; set; } = new();
    public List<string> Errores { get; set; } = new();
    public byte[]? ZipContent { get; set; }
}

public class ProcessResumen
{
    public int TotalArchivosEnZip { get; set; }
    public int JsonsEncontrados { get; set; }
    public int JsonsProcesados { get; set; }
    public int JsonsConError { get; set; }
    public int JsonsOmitidos { get; set; }
    public List<string> CsvGenerados { get; set; } = new();
}

public class DocumentoResult
{
    public string NombreArchivo { get; set; } = string.Empty;
    public string CodigoGeneracion { get; set; } = string.Empty;
    public string TipoDte { get; set; } = string.Empty;
    public string FechaEmision { get; set; } = string.Empty;
    public string NombreEmisor { get; set; } = string.Empty;
    /// <summary>
    /// Holds the enum's zero value until it is set.
    /// </summary>
    public EstadoDocumento Estado { get; set; }
    public string? Error { get; set; }
    public List<string> CsvContribuciones { get; set; } = new();
    public List<string> Advertencias { get; set; } = new();
}
