using ReactiveUI;

namespace ValmeDex.ProcesadorJson.App.ViewModels;

/// <summary>
/// Base of every view model. A wizard step names itself in the progress bar through StepLabel.
/// </summary>
public class ViewModelBase : ReactiveObject
{
    public virtual string StepLabel => string.Empty;
}
