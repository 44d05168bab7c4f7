using System.Threading.Tasks;
using Prism.Navigation;
using Xamarin.Essentials.Interfaces;

namespace SpreaderToolbox.CalibrationAid.Services
{
    public class CalibrationAidNavigationService : ICalibrationAidNavigationService
    {
        /// <summary>
        /// First page of the calibration aid flow; its pages are registered by the app.
        /// </summary>
        public const string FirstPage = "CalibrationAidOperationSelectionPage";
        public const string FeatureSliderPage = "CalibrationAidFeatureSliderPage";
        public const string PageNameParameter = "pageName";

        private readonly INavigationService navigationService;
        private readonly IPreferences preferences;

        public CalibrationAidNavigationService(INavigationService navigationService, IPreferences preferences)
        {
            this.navigationService = navigationService;
            this.preferences = preferences;
        }

        /// <summary>
        /// The intro slider comes first on first use only, then leads on to the first page. Both
        /// replace the pages shown, as the app's pages navigate: the overlay that led here is
        /// closed, and the page below it releases the machine profile lock it holds.
        /// </summary>
        public async Task GoToCalibrationAid()
        {
            if (preferences.Get("feature_slider_calibration_aid_shown", false))
            {
                await navigationService.NavigateAsync("/" + FirstPage);
            }
            else
            {
                preferences.Set("feature_slider_calibration_aid_shown", true);
                await ShowFeatureSlider(FirstPage).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The slider's button continues to pageName.
        /// </summary>
        public Task ShowFeatureSlider(string pageName)
        {
            return navigationService.NavigateAsync("/" + FeatureSliderPage, new NavigationParameters { { PageNameParameter, pageName } });
        }
    }
}
