using System;
using System.Reactive;
using ReactiveUI;

namespace ValmeDex.ProcesadorJson.App.ViewModels;

/// <summary>
/// The home page: one button a tool. The main window's view model opens the tool.
/// </summary>
public class HomeViewModel : ViewModelBase
{
    public HomeViewModel()
    {
        IrAProcesadorJsonCommand = ReactiveCommand.Create(() => OnIrAProcesadorJson?.Invoke());
        IrAOrganizadorDteCommand = ReactiveCommand.Create(() => OnIrAOrganizadorDte?.Invoke());
    }

    public Action? OnIrAProcesadorJson { get; set; }
    public Action? OnIrAOrganizadorDte { get; set; }

    public ReactiveCommand<Unit, Unit> IrAProcesadorJsonCommand { get; }
    public ReactiveCommand<Unit, Unit> IrAOrganizadorDteCommand { get; }
}
