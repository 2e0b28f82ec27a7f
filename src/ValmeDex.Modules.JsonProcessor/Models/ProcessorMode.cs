namespace ValmeDex.Modules.JsonProcessor.Models;

/// <summary>Whether a processor reads a document as a purchase or as a sale.</summary>
public enum ProcessorMode
{
    Compra,
    Venta
}

/// <summary>What one run processes: purchases, sales or both.</summary>
public enum TipoProcesamiento
{
    Compras,
    Ventas,
    Ambos
}

/// <summary>Outcome of one document, counted by ProcessResumen.</summary>
public enum EstadoDocumento
{
    Procesado,
    ConError,
    Omitido
}
