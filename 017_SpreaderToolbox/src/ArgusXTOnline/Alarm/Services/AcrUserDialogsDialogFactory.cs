/*
 * Implements IDialogFactory over Acr.UserDialogs, starting each dialog on the main thread through
 * IMainThread. It awaits the dialog's own task, so callers resume only when the dialog closes or
 * its token is cancelled.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Essentials.Interfaces;

namespace SpreaderToolbox.ArgusXTOnline.Alarm.Services;

public class AcrUserDialogsDialogFactory : IDialogFactory
{
    #region Fields

    private readonly IMainThread _mainThread;
    private readonly IUserDialogs _impl;

    #endregion

    #region Constructor

    public AcrUserDialogsDialogFactory(
        IMainThread mainThread,
        IUserDialogs impl)
    {
        _mainThread = mainThread;
        _impl = impl;
    }

    #endregion

    #region Methods

    public async Task<bool> AlertAsync(
        string message,
        string title,
        string button,
        CancellationToken cancellationToken = default)
    {
        await _mainThread.InvokeOnMainThreadAsync(
            () => _impl.AlertAsync(message, title, button, cancellationToken)).ConfigureAwait(false);
        // AlertAsync reports false whatever closed the dialog; AlarmDisplayService ignores this
        // value and treats a completed alert as confirmed.
        return false;
    }

    public Task<bool> ConfirmAsync(
        string message,
        string title,
        string acceptButton,
        string rejectButton,
        CancellationToken cancellationToken = default) =>
        _mainThread.InvokeOnMainThreadAsync(
            () => _impl.ConfirmAsync(message, title, acceptButton, rejectButton, cancellationToken));

    #endregion
}
