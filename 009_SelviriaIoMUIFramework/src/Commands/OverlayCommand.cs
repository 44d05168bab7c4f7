using System;
using System.Threading.Tasks;
using Selviria.IoM.UIFramework.Extensions;

namespace Selviria.IoM.UIFramework.Commands;

/// <summary>
/// A command of an overlay; depending on its close type it closes the overlay it was shown in
/// before or after it runs.
/// </summary>
public class OverlayCommand : IOverlayCommand
{
    private readonly Func<object, Task> execute;
    private readonly Func<object, bool> canExecute;

    public OverlayCloseType CloseType { get; }

    /// <summary>
    /// Set by the overlay service when it shows the overlay holding this command.
    /// </summary>
    internal Func<Task> CloseOverlay { get; set; }

    public event EventHandler CanExecuteChanged;

    public OverlayCommand(Func<object, Task> execute = null, Func<object, bool> canExecute = null, OverlayCloseType closeType = OverlayCloseType.CLOSE_AFTER)
    {
        this.execute = execute;
        this.canExecute = canExecute;
        CloseType = closeType;
    }

    public bool CanExecute(object parameter) => canExecute?.Invoke(parameter) ?? true;

    public void Execute(object parameter) => ExecuteAsync(parameter).ThrowOnMainThread();

    public async Task ExecuteAsync(object parameter)
    {
        if (CloseType == OverlayCloseType.CLOSE_BEFORE)
            await Close().ConfigureAwait(true);

        if (execute != null)
            await execute(parameter).ConfigureAwait(true);

        if (CloseType == OverlayCloseType.CLOSE_AFTER)
            await Close().ConfigureAwait(true);
    }

    public void NotifyCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

    private Task Close() => CloseOverlay?.Invoke() ?? Task.CompletedTask;
}

public class OverlayCommand<T> : OverlayCommand, IOverlayCommand<T>
{
    public OverlayCommand(Func<T, Task> execute = null, Func<T, bool> canExecute = null, OverlayCloseType closeType = OverlayCloseType.CLOSE_AFTER)
        : base(execute == null ? null : parameter => execute((T)parameter),
               canExecute == null ? null : parameter => canExecute((T)parameter),
               closeType)
    {
    }

    public Task ExecuteAsync(T parameter) => base.ExecuteAsync(parameter);
}
