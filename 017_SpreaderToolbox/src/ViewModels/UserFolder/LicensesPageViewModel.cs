/*
 * Backs the licences and warranty page, which exposes a ready-made dialog whose primary button
 * leads to licence management. The action asks the licences service for the management address and
 * opens it in the system browser.
 */
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.ViewModels.Overlays;
using Prism.Navigation;
using Prism.Services;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Resources;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Services.Licenses;
using System;
using System.Threading.Tasks;
using Selviria.IoM.UIFramework.Commands;
using Xamarin.Essentials.Interfaces;

namespace SpreaderToolbox.ViewModels.UserFolder
{
    public class LicensesPageViewModel : BaseBackNavigationViewModel
    {
        private readonly ILicensesManagementService licensesManagementService;
        private readonly IBrowser _browser;

        public override string PageTitle => Resx.AppResources.LicensesAndWarranty;
        /// <summary>
        /// Has a public setter but is only assigned in InitDialogViewModel.
        /// </summary>
        public IDialogViewModel DialogViewModel { get; set; }

        public LicensesPageViewModel(IPageDialogService pageDialogService, INavigationStackService navigationStackService, IReportService reportService, ILicensesManagementService licensesManagementService, IBrowser browser)
            : base(pageDialogService, navigationStackService, reportService)
        {
            this.licensesManagementService = licensesManagementService;
            _browser = browser;

            InitDialogViewModel();
        }

        private void InitDialogViewModel()
        {
            // Built once in the constructor and exposed for the view to bind. Its custom action
            // closes the dialog first and then opens the licence management page.
            DialogViewModel = new DefaultDialogViewModel(
                    Resx.AppResources.MySelviria_Title,
                    Resx.AppResources.MySelviria_Content,
                    ResourceLoader.MySelviriaLogo,
                    primaryButtonText: Resx.AppResources.LicensesAndWarranty_ManageLicenses,
                    primaryButtonCommand: new OverlayCommand(_ => NavigateToLicenses(), null, OverlayCloseType.CLOSE_BEFORE));
        }

        /// <summary>
        /// The address is fetched on every press rather than stored, and it is passed to the
        /// browser unchecked.
        /// </summary>
        async private Task NavigateToLicenses()
        {
            var url = await licensesManagementService.GetLicenseManagementUrl();

            await _browser.OpenAsync(url, new Xamarin.Essentials.BrowserLaunchOptions
            {
                Flags = Xamarin.Essentials.BrowserLaunchFlags.None
            });
        }
    }
}
