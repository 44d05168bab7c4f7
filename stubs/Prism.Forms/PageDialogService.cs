// Stands in for Prism.Services.IPageDialogService (Prism.Forms, not served): alerts shown through
// the DisplayAlert of the page the user sees.
using System.Threading.Tasks;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Services
{
    public interface IPageDialogService
    {
        Task DisplayAlertAsync(string title, string message, string cancelButton);

        /// <summary>
        /// True when the accept button was chosen.
        /// </summary>
        Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton);
    }

    public class PageDialogService : IPageDialogService
    {
        public Task DisplayAlertAsync(string title, string message, string cancelButton) =>
            CurrentPage().DisplayAlert(title, message, cancelButton);

        public Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton) =>
            CurrentPage().DisplayAlert(title, message, acceptButton, cancelButton);

        private static Page CurrentPage() => PageNavigationService.GetTopPage();
    }
}
