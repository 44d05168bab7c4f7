/*
 * Shows a "What's new" overlay once per app version and builds the bulletin list for it.
 * ShowIfNecessary checks and stores the per-version seen flag through the property service, then
 * parses the current language's XML into bulletin view models and shows the overlay on the main
 * thread. GetBulletinViewModels can also be called directly to build the same list without the
 * dialog.
 */
using Selviria.IoM.UIFramework.Services;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Core.XmlParser;
using System.Threading.Tasks;
using Xamarin.Essentials.Interfaces;
using Selviria.IoM.UIFramework.ViewModels;
using System.Collections.Generic;
using SpreaderToolbox.Resx;
using SpreaderToolbox.ViewModels.DialogViewModels;

namespace SpreaderToolbox.Services.WhatsNew
{
    /// <summary>
    /// Bulletin list helper, which indicates new function or properties in the App.
    /// </summary>
    public sealed class WhatsNewService : IWhatsNewService
    {
        /// <summary>
        /// Passed to the bulletin parser together with the "•" string in GetBulletinViewModels.
        /// </summary>
        private const char BULLETIN_SIGN = '-';

        private readonly IXmlParserService xmlParserService;
        private readonly IBulletinParsingService bulletinParsingService;
        private readonly IPropertyService propertyService;
        private readonly IOverlayService dialogService;
        private readonly IMainThread mainThread;
        /// <summary>
        /// Read once at construction; it is used for the seen flag and in the dialog title.
        /// </summary>
        private readonly string currentVersion;

        /// <summary>Creates a new instance of the <see cref="WhatsNewService" /> class.</summary>
        /// <param name="xmlParserService">The xml parser service..</param>
        /// <param name="bulletinParsingService">The service to parse bulletins.</param>
        /// <param name="dialogService">The dialog service.</param>
        /// <param name="propertyService">The property service.</param>
        /// <param name="versionTracking">The version tracking.</param>
        /// <param name="mainThread">The main thread.</param>
        public WhatsNewService(IXmlParserService xmlParserService, IBulletinParsingService bulletinParsingService, IOverlayService dialogService, IPropertyService propertyService, IVersionTracking versionTracking, IMainThread mainThread)
        {
            this.xmlParserService = xmlParserService;
            this.bulletinParsingService = bulletinParsingService;
            this.dialogService = dialogService;
            this.propertyService = propertyService;
            this.mainThread = mainThread;
            currentVersion = versionTracking.CurrentVersion;
        }

        /// <inheritdoc />
        public async Task ShowIfNecessary()
        {
            if (propertyService.WasWhatsNewSeen(currentVersion))
                return;

            // The flag is stored before the dialog is shown, so a failure while showing still
            // counts as seen and the dialog is not retried for this version.
            await propertyService.StoreWhatsNewSeen(currentVersion).ConfigureAwait(false);
            await ShowDialog().ConfigureAwait(false);
        }

        /// <inheritdoc />
        public IList<BulletinViewModel> GetBulletinViewModels()
        {
            var xml = xmlParserService.ParseWhatsNewForCurrentLanguage();
            return bulletinParsingService.Parse(xml.Content, BULLETIN_SIGN, "•");
        }

        private async Task ShowDialog()
        {
            // Parsing runs on the calling thread; only the overlay call is moved to the main
            // thread.
            var bulletins = GetBulletinViewModels();
            var title = AppResources.WhatsNew_Version_Title + " " + currentVersion;
            // The overlay is UI work, so it is shown from the main thread and awaited there.
            await mainThread.InvokeOnMainThreadAsync(async () =>
            {
                await dialogService.ShowOverlay(new WhatsNewDialogViewModel(title, bulletins));
            });
        }
    }
}
