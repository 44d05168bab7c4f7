/*
 * Abstraction over awaitable modal dialogs: a one-button alert and a two-button confirm, each of
 * which can be closed through its token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SpreaderToolbox.ArgusXTOnline.Alarm.Services;

public interface IDialogFactory
{
    #region Methods

    Task<bool> AlertAsync(
        string message,
        string title,
        string button,
        CancellationToken cancellationToken = default);

    Task<bool> ConfirmAsync(
        string message,
        string title,
        string acceptButton,
        string rejectButton,
        CancellationToken cancellationToken = default);

    #endregion
}
