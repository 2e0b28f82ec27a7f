/*
 * First step of the DTE organiser: holds the chosen ZIP bytes and organisation mode, and runs the
 * facade's Organizar on them. Selecting the file and going back are handed to callbacks set by the
 * owner. The result goes out through OnResultado and is not stored here. The Organizar command is
 * enabled only while ZipContent holds at least one byte.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using ValmeDex.Modules.DteOrganizador.Contracts;
using ValmeDex.Modules.DteOrganizador.Models;
using ReactiveUI;

namespace ValmeDex.ProcesadorJson.App.ViewModels.Organizador;

public class OrganizadorStep1ViewModel : ViewModelBase
{
    private readonly IDteOrganizadorFacade _facade;
    private byte[]? _zipContent;
    private bool _isLoading;
    private string _zipFileName = string.Empty;
    private ModoOrganizacion _modo = ModoOrganizacion.PorReceptor;
    private string _statusMessage = string.Empty;

    public override string StepLabel => "Seleccionar ZIP";

    public Action? OnSelectZip { get; set; }
    public Action? OnVolver { get; set; }
    public Action<OrganizadorResult>? OnResultado { get; set; }

    public byte[]? ZipContent
    {
        get => _zipContent;
        set => this.RaiseAndSetIfChanged(ref _zipContent, value);
    }

    public string ZipFileName
    {
        get => _zipFileName;
        set => this.RaiseAndSetIfChanged(ref _zipFileName, value);
    }

    public ModoOrganizacion Modo
    {
        get => _modo;
        set => this.RaiseAndSetIfChanged(ref _modo, value);
    }

    public bool IsLoading
    {
        get => _isLoading;
        private set => this.RaiseAndSetIfChanged(ref _isLoading, value);
    }

    public string StatusMessage
    {
        get => _statusMessage;
        private set => this.RaiseAndSetIfChanged(ref _statusMessage, value);
    }

    /// <summary>
    /// Bool views of Modo for a pair of options; assigning false is ignored, so only the option set
    /// to true changes the mode.
    /// </summary>
    public bool PorEmisor
    {
        get => _modo == ModoOrganizacion.PorEmisor;
        set { if (value) Modo = ModoOrganizacion.PorEmisor; }
    }

    public bool PorReceptor
    {
        get => _modo == ModoOrganizacion.PorReceptor;
        set { if (value) Modo = ModoOrganizacion.PorReceptor; }
    }

    public IReactiveCommand SelectZipCommand { get; }
    public IReactiveCommand OrganizarCommand { get; }
    public IReactiveCommand VolverCommand { get; }

    public OrganizadorStep1ViewModel(IDteOrganizadorFacade facade)
    {
        _facade = facade;

        SelectZipCommand = ReactiveCommand.Create(() => OnSelectZip?.Invoke());

        OrganizarCommand = ReactiveCommand.CreateFromTask(
            OrganizarAsync,
            this.WhenAnyValue(x => x.ZipContent, zip => zip is { Length: > 0 }));

        VolverCommand = ReactiveCommand.Create(() => OnVolver?.Invoke());
    }

    private async Task OrganizarAsync()
    {
        if (ZipContent == null) return;
        IsLoading = true;
        StatusMessage = "Organizando DTEs…";

        try
        {
            var options = new OrganizadorOptions { ModoOrganizacion = Modo };
            // The facade call runs on a pool thread, and the result is passed to OnResultado
            // before the finally block clears the loading state.
            var result = await Task.Run(() => _facade.Organizar(ZipContent, options));
            OnResultado?.Invoke(result);
        }
        finally
        {
            IsLoading = false;
            StatusMessage = string.Empty;
        }
    }
}
