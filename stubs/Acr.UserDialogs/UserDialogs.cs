// Stands in for Acr.UserDialogs' IUserDialogs / UserDialogs.Instance (package not served): the dialogs are
// the current Xamarin.Forms page's alerts.
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);

        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new PageUserDialogs();
    }

    internal class PageUserDialogs : IUserDialogs
    {
        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null) =>
            Show(CurrentPage().DisplayAlert(title, message, okText ?? "Ok"), cancelToken);

        public async Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            var dialog = CurrentPage().DisplayAlert(title, message, okText ?? "Ok", cancelText ?? "Cancel");
            await Show(dialog, cancelToken).ConfigureAwait(false);
            return await dialog.ConfigureAwait(false);
        }

        // A cancelled token ends the wait with OperationCanceledException, as a dismissed dialog would.
        static async Task Show(Task dialog, CancellationToken? cancelToken)
        {
            var token = cancelToken ?? CancellationToken.None;
            token.ThrowIfCancellationRequested();
            // Cancelling only ends the wait here and leaves the page's alert showing, whereas
            // Acr.UserDialogs dismisses its dialog.
            await Task.WhenAny(dialog, Task.Delay(Timeout.Infinite, token)).ConfigureAwait(false);
            token.ThrowIfCancellationRequested();
            await dialog.ConfigureAwait(false);
        }

        static Page CurrentPage()
        {
            var page = Application.Current?.MainPage ?? throw new InvalidOperationException("No page to show a dialog on");
            while (true)
            {
                var next = page.Navigation.ModalStack.LastOrDefault() ?? page switch
                {
                    FlyoutPage flyout => flyout.Detail,
                    NavigationPage navigation => navigation.CurrentPage,
                    TabbedPage tabbed => tabbed.CurrentPage,
                    _ => null
                };
                if (next == null || next == page)
                    return page;
                page = next;
            }
        }
    }
}
