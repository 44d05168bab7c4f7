using System.Collections.Generic;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.ViewModels;
using Selviria.IoM.UIFramework.ViewModels.NavigationBar;
using CommunityToolkit.Mvvm.Input;
using Prism.Services;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Services.WhatsNew;
using Xamarin.Essentials.Interfaces;

namespace SpreaderToolbox.ViewModels.SettingsFolder
{
    /// <summary>
    /// Shows the release notes of the running version, the same ones the What's New dialog shows.
    /// </summary>
    public class WhatsNewPageViewModel : BaseViewModel
    {
        public INavigationBarViewModel NavigationBarViewModel { get; }

        public string VersionTitle { get; }

        public IList<BulletinViewModel> BulletinViewModels { get; }

        /// <summary>
        /// All values are taken once here, so the title and the bulletins do not change while the
        /// page lives.
        /// </summary>
        public WhatsNewPageViewModel(IPageDialogService pageDialogService, INavigationStackService navigationStackService,
            IReportService reportService, IWhatsNewService whatsNewService, IVersionTracking versionTracking)
            : base(pageDialogService, navigationStackService, reportService)
        {
            NavigationBarViewModel = new NavigationBarViewModel(AppResources.Settings_Support_WhatsNew)
            {
                LeadingCommand = new AsyncRelayCommand(NavigateBack),
                LeadingImageSource = Selviria.IoM.UIFramework.Icons.ARROW_LEFT.ToIconFont()
            };
            // The running version is appended after a space to the localised title text.
            VersionTitle = AppResources.WhatsNew_Version_Title + " " + versionTracking.CurrentVersion;
            BulletinViewModels = whatsNewService.GetBulletinViewModels();
        }
    }
}
