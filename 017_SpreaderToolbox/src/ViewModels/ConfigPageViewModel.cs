/*
 * Backs the settings page. The constructor binds each command to a page navigation, to going back,
 * to opening the platform app-settings screen or to raising the license dialog flag. OnNavigatedTo
 * builds the app info text and starts an asynchronous check that decides whether the Argus XT
 * entry is shown. That flag is hidden on every arrival and becomes true only after a successful
 * check, set on the main thread. Navigation to the Bluetooth, licenses and legal pages is wrapped
 * in a try that logs, while the other navigations are not.
 */
using System;
using System.Threading.Tasks;
using Prism.Navigation;
using Prism.Services;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.DependencyServices.VisibilityInterfaces;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Services;
using Xamarin.Forms;
using AppInfo = Xamarin.Essentials.AppInfo;

namespace SpreaderToolbox.ViewModels
{
    public class ConfigPageViewModel : BaseViewModel
    {
        private readonly ILogger logger;
        private readonly IArgusXtVisibilityService argusXtVisibilityService;
        private readonly ISessionIdProvider sessionIdProvider;
        public Command LeftImageCommand { get; set; }
        public Command profileClickCommand { get; set; }
        public Command bluetoothCommand { get; set; }
        public Command rechtlicheHinweiseCommand { get; set; }
        public Command licenseCommand { get; set; }
        /// <summary>
        /// Backing field for showDialog, which openLicenseDialogCommand sets to true; no member of
        /// this class sets it back to false.
        /// </summary>
        private bool _showDialog;
        public Command openLicenseDialogCommand { get; set; }
        public Command openArgusXTOnlineConfigCommand { get; set; }
        /// <summary>
        /// Backing field for ArgusXtVisible, which OnNavigatedTo resets and the visibility check
        /// result may set again.
        /// </summary>
        private bool argusXtVisible;

        /// <summary>
        /// Holds a localized resource text rather than a value read from a user record, and only
        /// the constructor assigns it.
        /// </summary>
        public string userName { get; set; }
        public string PageTitle => AppResources.Settings;

        public string settingsText => AppResources.Settings;
        public string bluetoothText => AppResources.BluetoothText;
        public string infoText => AppResources.Lawyer;
        public ImageSource BluetoothImageSource =>
            ImageSource.FromResource("SpreaderToolbox.Resources.ButtonIcons.icon_bluetooth_gross.png");

        public ImageSource lockSource =>
            ImageSource.FromResource("SpreaderToolbox.Resources.ButtonIcons.icon_schloss_gross.png");

        public ImageSource LeftImageSource =>
            ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_arrow_back.png");

        public ImageSource appInfoImageSource =>
            ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_support.png");

        /// <summary>
        /// Uses the same embedded icon as appInfoImageSource, so both entries show the support
        /// icon.
        /// </summary>
        public ImageSource argusXTOnlineImageSource =>
            ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_support.png");

        /// <summary>
        /// A fixed embedded picture, the same for every user.
        /// </summary>
        public ImageSource userImage =>
            ImageSource.FromResource("SpreaderToolbox.Resources.Diverses.max_mustermann.png");

        public ConfigPageViewModel(
            INavigationService navigationService,
            IPageDialogService dialogService,
            INavigationStackService navigationStackService,
            ILogger logger,
            ISessionIdProvider sessionIdProvider,
            IArgusXtVisibilityService argusXtVisibilityService)
            : base(navigationService, dialogService, navigationStackService)
        {
            licenseCommand = new Command(NavLicensePage);
            bluetoothCommand = new Command(NavBluetooth);
            profileClickCommand = new Command(UserProfileCommand);
            LeftImageCommand = new Command(Cancel);
            rechtlicheHinweiseCommand = new Command(RechtlicheCommand);
            // Opens the operating system's settings screen for this app through
            // Xamarin.Essentials; the property itself is declared further down in the class.
            showAppInfoCommand = new Command(AppInfo.ShowSettingsUI);
            openLicenseDialogCommand = new Command(OpenLincenseDialog);
            openArgusXTOnlineConfigCommand = new Command(OpenArgusXTOnlineSettings);
            userName = AppResources.UserSettings;
            this.logger = logger;
            this.sessionIdProvider = sessionIdProvider;
            this.argusXtVisibilityService = argusXtVisibilityService;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Rebuilt on every arrival: the app name, the version, the build in parentheses, then
            // a second line with the current session id from sessionIdProvider.
            appInfoText = AppInfo.Name + " " + AppInfo.VersionString + " (" + AppInfo.BuildString + ")" + "\nSession " + sessionIdProvider.SessionId;
            // Reset before the check starts so that a true value from an earlier visit is not
            // shown while the new check is still running.
            ArgusXtVisible = false;
            // Not awaited, so OnNavigatedTo returns at once and the continuation applies the
            // result later.
            argusXtVisibilityService.CheckArgusXtVisibilityUserPage()
                .ContinueWith(task =>
                {
                    // Faulted and cancelled checks both end here. A cancelled task has no
                    // Exception, so the message part is null, and the entry stays hidden.
                    if (task.Status != TaskStatus.RanToCompletion)
                    {
                        logger.WriteLineTime("Error : " + DateTime.Now + " || Error occured in ArgusXt visibility check || Error-Message: " + task.Exception?.GetBaseException().Message);
                        return;
                    }
                    var visible = task.Result;
                    // ContinueWith runs on a thread-pool thread by default, so the bound property
                    // is changed on the main thread.
                    Device.BeginInvokeOnMainThread(() => ArgusXtVisible = visible);
                });
        }

        public Command showAppInfoCommand { get; set; }
        
        private string _appInfoText;
        public string appInfoText
        {
            get => _appInfoText;
            set => SetProperty(ref _appInfoText, value);
        }

        public bool showDialog
        {
            get => _showDialog;
            set => SetProperty(ref _showDialog, value);
        }

        public bool ArgusXtVisible
        {
            get => argusXtVisible;
            set => SetProperty(ref argusXtVisible, value);
        }

        private void NavBluetooth()
        {
            try
            {
                // The try only sees exceptions thrown before NavigateTo hands back its result.
                // Failures inside the navigation itself are not caught here.
                NavigateTo("BluetoothPage");
            }
            catch (Exception e)
            {
                logger.WriteLineTime("Error : " + DateTime.Now + " || Error occured in BluetoothPage LoadUp || Error-Message: " + e.Message + " || Stacktrace: "+ e.StackTrace);
            }
        }

        private void UserProfileCommand()
        {
            NavigateTo("UserProfilePage");
        }
        
        private void NavLicensePage()
        {
            try
            {
                NavigateTo("LicensesPage");
            }
            catch (Exception e)
            {
                logger.WriteLineTime("Error : " + DateTime.Now + " || Error occured in LicensePage LoadUp || Error-Message: " + e.Message + " || Stacktrace: " + e.StackTrace);
            }
        }
        
        private void OpenLincenseDialog()
        {
            // Only raises the flag. Lowering it again is left to whatever binds showDialog.
            showDialog = true;
        }

        private void OpenArgusXTOnlineSettings()
        {
            NavigateTo("OnlineMonitoringConfigPage");
        }

        private void Cancel()
        {
            // Goes back one page in the navigation stack rather than to a fixed page.
            NavigateBack();
        }

        private void RechtlicheCommand()
        {
            try
            {
                NavigateTo("RechtlichePage");
            }
            catch (Exception e)
            {
                logger.WriteLineTime("Error : " + DateTime.Now + " || Error occured in LicensePage LoadUp || Error-Message: " + e.Message + " || Stacktrace: " + e.StackTrace);
            }
        }
    }
}
