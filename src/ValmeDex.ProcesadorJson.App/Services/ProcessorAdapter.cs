using ValmeDex.Modules.JsonProcessor.Catalogs;
using ValmeDex.Modules.JsonProcessor.Contracts;
using ValmeDex.Modules.JsonProcessor.Models;
using ValmeDex.Modules.JsonProcessor.Options;
using ValmeDex.Modules.JsonProcessor.Services;
using ValmeDex.Modules.JsonProcessor.Services.Processors;
using ValmeDex.ProcesadorJson.App.Models;
using Microsoft.Extensions.Logging;

namespace ValmeDex.ProcesadorJson.App.Services;

/// <summary>
/// Thin adapter over <see cref="JsonProcessorFacade"/>.
///
/// <para>
/// The GUI only needs to:
/// 1) translate the wizard state into a catalog + processor list + options,
/// 2) call <see cref="JsonProcessorFacade.Procesar"/>,
/// 3) hand the result back to the caller.
/// </para>
///
/// <para>
/// The facade is constructed per invocation because the state can change
/// between runs.
/// </para>
/// </summary>
public class ProcessorAdapter
{
    private readonly ILoggerFactory _loggerFactory;

    public ProcessorAdapter(ILoggerFactory loggerFactory)
    {
        _loggerFactory = loggerFactory;
    }

    public Task<ProcessResult> ProcesarAsync(WizardState state)
    {
        return Task.Run(() => Procesar(state));
    }

    /// <summary>
    /// Runs on a thread-pool thread through ProcesarAsync and reads the wizard state directly, so
    /// the state should not be changed while a run is in progress.
    /// </summary>
    private ProcessResult Procesar(WizardState state)
    {
        // A null or empty ZIP returns a failed result without building a facade.
        if (state.ZipContent == null || state.ZipContent.Length == 0)
        {
            return new ProcessResult
            {
                Success = false,
                Errores = new List<string> { "No hay contenido ZIP para procesar." }
            };
        }

        // Catalogo de proveedores: cada fila importada/editada en Paso 1.
        // Rows flagged with HasValidationError are skipped.
        var catalog = new InMemoryProveedorCatalog(
            state.Proveedores
                .Where(r => !r.HasValidationError)
                .Select(r => r.ToEntry())
                .ToList());

        var processors = new List<IDteProcessor>();
        var contrib = state.Contribuyente;
        // A blank or whitespace NIT is passed as null, not as an empty string.
        var empresaNit = string.IsNullOrWhiteSpace(contrib.Nit) ? null : contrib.Nit;

        TipoProcesamiento tipoProc;
        switch (state.Modo)
        {
            case ModoProcesamiento.SoloVentas:
                tipoProc = TipoProcesamiento.Ventas;
                // Sales modes read state.Cliente fields, so Cliente must be set before SoloVentas
                // or Ambos runs.
                AddVentaProcessors(processors, state.Cliente, state);
                break;
            case ModoProcesamiento.Ambos:
                // Purchase processors are added before sales processors in the list given to the
                // facade.
                tipoProc = TipoProcesamiento.Ambos;
                AddCompraProcessors(processors);
                AddVentaProcessors(processors, state.Cliente, state);
                break;
            // Covers SoloCompras and any value not listed above.
            default: // SoloCompras
                tipoProc = TipoProcesamiento.Compras;
                AddCompraProcessors(processors);
                break;
        }

        var facadeOptions = new JsonProcessorFacadeOptions
		{
			OutputVersion      = "1",
			EmpresaNit         = empresaNit,
			EmpresaNombre      = contrib.Nombre,
			EmpresaNrc         = contrib.Nrc,
			TipoProcesamiento  = tipoProc,
		};

        // The catalogs and options are snapshots taken at this call. Grid edits made after this
        // point do not affect this run.
        var facade = new JsonProcessorFacade(
            catalog,
            processors,
            facadeOptions,
            _loggerFactory.CreateLogger<JsonProcessorFacade>());

        return facade.Procesar(state.ZipContent);
    }

    private static void AddCompraProcessors(List<IDteProcessor> processors)
    {
        processors.Add(new Dte03Processor());
        processors.Add(new Dte05Processor());
        processors.Add(new Dte06Processor());
        processors.Add(new Dte07Processor());
        processors.Add(new Dte09Processor());
        processors.Add(new Dte14Processor());
    }

    /// <summary>
    /// Builds one client catalog, shared by all five sales processors. The customer's TipoOperacion
    /// and TipoIngreso are passed with the rows.
    /// </summary>
    private static void AddVentaProcessors(List<IDteProcessor> processors, ClienteInfo cliente, WizardState state)
    {
        // Client catalog built from the Clientes rows plus the customer's
        // TipoOperacion and TipoIngreso selections.
        var clientCatalog = new InMemoryClienteCatalog(
            state.Clientes.Select(c => c.ToEntry()).ToList(), cliente.TipoOperacion, cliente.TipoIngreso);

        // Ventas: CCF — DTE '03' (crédito fiscal) y DTE '05' (nota de crédito).
        processors.Add(new VentaCcfProcessor(clientCatalog));
        processors.Add(new VentaCcfDte05Processor(clientCatalog));

        // Ventas: DTE '06' (nota de remisión), FCF y DTE '11' (factura de exportación).
        processors.Add(new VentaCcfDte06Processor(clientCatalog));
        processors.Add(new VentaFcfProcessor(clientCatalog));
        processors.Add(new VentaFcfDte11Processor(clientCatalog));
    }
}
