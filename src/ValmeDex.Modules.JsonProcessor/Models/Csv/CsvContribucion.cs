namespace ValmeDex.Modules.JsonProcessor.Models.Csv;

/// <summary>
/// One row that a processor adds to the CSV file named NombreCsv, with its warnings.
/// </summary>
public class CsvContribucion
{
    public string NombreCsv { get; init; } = string.Empty;
    public string Fila { get; init; } = string.Empty;
    public List<string> Advertencias { get; init; } = new();
}
