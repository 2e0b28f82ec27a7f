using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;
using ValmeDex.Modules.JsonProcessor.Models;

namespace ValmeDex.ProcesadorJson.Desktop.Converters;

/// <summary>
/// One-way converters of a document's EstadoDocumento for the result list of step 4.
/// </summary>
public abstract class EstadoConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is EstadoDocumento estado ? Convert(estado) : null;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();

    protected abstract object Convert(EstadoDocumento estado);
}

public class EstadoToIconConverter : EstadoConverter
{
    protected override object Convert(EstadoDocumento estado) => estado switch
    {
        EstadoDocumento.Procesado => "✅",
        EstadoDocumento.ConError => "❌",
        _ => "⏭",
    };
}

public class EstadoToLabelConverter : EstadoConverter
{
    protected override object Convert(EstadoDocumento estado) => estado switch
    {
        EstadoDocumento.Procesado => "Procesado",
        EstadoDocumento.ConError => "Error",
        _ => "Omitido",
    };
}

public class EstadoToBgConverter : EstadoConverter
{
    protected override object Convert(EstadoDocumento estado) => Brush.Parse(estado switch
    {
        EstadoDocumento.Procesado => "#E8F5E9",
        EstadoDocumento.ConError => "#FFEBEE",
        _ => "#EEEEEE",
    });
}

public class EstadoToFgConverter : EstadoConverter
{
    protected override object Convert(EstadoDocumento estado) => Brush.Parse(estado switch
    {
        EstadoDocumento.Procesado => "#2E7D32",
        EstadoDocumento.ConError => "#C62828",
        _ => "#757575",
    });
}
