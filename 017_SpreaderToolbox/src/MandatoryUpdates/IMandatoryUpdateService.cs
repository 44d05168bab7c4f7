using System.Threading;
using System.Threading.Tasks;
using SpreaderToolbox.Models.Intern.MandatoryUpdate;

namespace SpreaderToolbox.MandatoryUpdates
{
    /// <summary>
    /// Functionality related to version control
    /// </summary>
    public interface IMandatoryUpdateService
    {
        /// <summary>
        /// Indicates wether <see cref="IMandatoryUpdateService"/> has finished initialization or not
        /// </summary>
        public bool IsInitialized { get; }

        /// <summary>
        /// Requests version updates from backend endpoint and displays a dialog (if necessary) informing the user about
        /// available updates and potential affects.
        ///
        /// Backend response is stored locally (file) in application data path
        /// </summary>
        /// <param name="cancellationToken">Optional</param>
        /// <returns>Should the user aware of possible update mode</returns>
        public Task<UpdateDialogMode> RequestVersionCheckFromEndpointAndShowDialog(
            CancellationToken cancellationToken = default
        );

        /// <summary>
        /// Queries local file (updateContext.json) and loads potential data e.g. to check for daily version update dialog
        /// </summary>
        public Task CheckPersistedVersionAndShowDialog();
    }
}
