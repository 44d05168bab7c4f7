/*
 * View model for the QR scanner page. OnResult receives a ZXing Result and takes the part of its
 * text after the last "?". It classifies that part, stores it as a key, and, if a connection is
 * available, syncs configuration or keys. It then shows alerts and navigates according to the QR
 * type and whether an error occurred. isScanning and isAnalyzing are plain properties that pause
 * or resume the scanner, so every change to them is followed by a manual RaisePropertyChanged. The
 * "config_page" navigation parameter is remembered in fromConfigPage and passed on when a
 * configuration code leads to the configuration page.
 */
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using LiteDB;
using Newtonsoft.Json;
using Prism.Navigation;
using Prism.Services;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.Extensions;
using SpreaderToolbox.Models;
using SpreaderToolbox.Models.Intern;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Services;
using Xamarin.Forms;
using ZXing;

namespace SpreaderToolbox.ViewModels.CustomViewsViewModel
{
    public class ScannerPageViewModel : BaseViewModel
    {
        private readonly IConnectionService _connectionService;
        private readonly IKeyService _keyService;
        private readonly IPropertyService propertyService;
        private readonly IProfileService profileService;

        /// <summary>
        /// These auto-properties do not notify on set; callers raise PropertyChanged by name after
        /// changing them.
        /// </summary>
        public bool isScanning { get; set; }
        public bool isAnalyzing { get; set; }

        private string _navigationAddress;
        private string _objectType;
        private bool isSync;
        public bool IsSync
        {
            get => isSync;
            set => SetProperty(ref isSync, value);
        }

        string qrText;
        public string QrText
        {
            get => qrText;
            set => SetProperty(ref qrText, value);
        }

        public Command<Object> resultCommand { get; set; }
        public Command cancelCommand { get; set; }

        public ScannerPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, INavigationStackService navigationStackService, IConnectionService connectionService,
                                    IKeyService keyService, IPropertyService propertyService, IProfileService profileService)
            : base(navigationService, pageDialogService, navigationStackService)
        {
            _connectionService = connectionService;
            _keyService = keyService;
            this.propertyService = propertyService;
            this.profileService = profileService;
            cancelCommand = new Command(async () => await Cancel());
            resultCommand = new Command<object>(OnResult);

            // Starts in scanning mode so the scanner is active as soon as the view binds.
            isAnalyzing = false;
            isScanning = true;
            RaisePropertyChanged(nameof(isScanning));
            RaisePropertyChanged(nameof(isAnalyzing));
        }

        /// <summary>
        /// Set only when the "config_page" key is present, and its value is ignored. Nothing in
        /// this class sets it back to false.
        /// </summary>
        bool fromConfigPage = false;
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.ContainsKey("config_page"))
            {
                fromConfigPage = true;
            }

            // The prompt is restored on each navigation. The sync branch in OnResult replaces it
            // with the sync text.
            QrText = AppResources.ScanDatasheetPage;
        }


        private async Task Cancel()
        {
            await NavigateBack();
        }

        /// <summary>
        /// Only ZXing Result objects are handled; any other argument does nothing. Scanning is
        /// paused first so further frames are not handled while this scan is processed.
        /// </summary>
        private async void OnResult(object scanResult)
        {
            if (scanResult is Result result)
            {
                isScanning = false;
                isAnalyzing = true;
                bool anyError = false;

                RaisePropertyChanged(nameof(isScanning));
                RaisePropertyChanged(nameof(isAnalyzing));

                // Splitting on "?" means the last segment is both classified and stored as the
                // key. Example: "x?abc" yields ["x","abc"], so "abc" is used, while text without
                // "?" is used whole.
                string[] qrSplitArray = result?.Text.Split("?");

                var qrType = qrSplitArray?.Last().CheckStringForQrType();

                // The scanner stays paused while the alert shows. The state is reset and notified
                // only after the alert has been dismissed, so scanning does not resume behind the dialog.
                if (qrType.Equals("undefiniert"))
                {
                    isScanning = false;
                    isAnalyzing = true;
                    //invalid QR
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await pageDialogService.DisplayAlertAsync(AppResources.EasyMixWarning, AppResources.InvalidQrCode, AppResources.DisplayAlertOk);
                        isScanning = true;
                        isAnalyzing = false;
                        RaisePropertyChanged(nameof(isScanning));
                        RaisePropertyChanged(nameof(isAnalyzing));
                    });
                    return;
                }

                // A false result takes the else branch further down, which shows the hint whose
                // resource is named ScanDatasheetDuplicate. anyError stays false there, so a
                // non-configuration code still goes on to MaterialOverviewPage.
                var success = await _keyService.StoreNewKey(qrSplitArray?.Last(), qrType);

                if (success)
                {
                    // Without a connection, nothing is synced; the connection warning is shown and
                    // anyError sends the user home.
                    if (_connectionService.CheckConnectionState())
                    {
                        // QrText and IsSync are switched to the sync state here, and this method
                        // does not switch them back.
                        this.QrText = AppResources.SyncText1;
                        this.IsSync = true;

                        // A configuration code syncs only the configuration key and skips the
                        // profile check below.
                        if (qrType.Equals("konfiguration"))
                        {
                            await _keyService.SyncConfigKey();
                        }
                        else
                        {
                            // The stored profile id is resolved before SyncKeys runs. Its spreader
                            // machine type must appear in the list returned by SyncKeys; otherwise
                            // a warning is shown and the scan counts as an error.
                            var availableProfiles = await profileService.GetOneById(propertyService.LoadProfiles());
                            var profileList = await _keyService.SyncKeys();
                            if(availableProfiles != null)
                            {
                                if (!profileList.Contains(availableProfiles.spreader.settingsMachineType))
                                {
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        await pageDialogService.DisplayAlertAsync(AppResources.EasyMixWarning, AppResources.QrNoProfileSelected, AppResources.DisplayAlertOk);
                                    });
                                    anyError = true;
                                }
                            }
                            else
                            {
                                // No profile found for the stored id also counts as an error and
                                // sends the user home.
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await pageDialogService.DisplayAlertAsync(AppResources.EasyMixWarning, AppResources.NoProfilesForQRInApp, AppResources.DisplayAlertOk);
                                });
                                anyError = true;
                            }
                            availableProfiles = null;
                        }
                    }
                    else
                    {
                        // Alerts are queued on the main thread without being awaited, so the
                        // navigation below goes ahead without waiting for the user to dismiss
                        // them.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await pageDialogService.DisplayAlertAsync(AppResources.EasyMixWarning, AppResources.ScanDataSheetWarningConnection, AppResources.DisplayAlertOk);
                        });
                        anyError = true;
                    }
                }
                else
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await pageDialogService.DisplayAlertAsync(AppResources.Hint, AppResources.ScanDatasheetDuplicate, AppResources.DisplayAlertOk);
                    });
                }
                // The routing depends on the QR type first. A configuration code always goes to
                // MaterialAndConfigurationPage, even after a duplicate or connection error. Any
                // other code goes home if anyError is set, and to MaterialOverviewPage otherwise.
                if (qrType.Equals("konfiguration"))
                {
                    // Only the two non-error routes call DeleteLatestPage before navigating; the
                    // error route goes home without it.
                    navigationStackService.DeleteLatestPage();
                    await NavigateTo("MaterialAndConfigurationPage", null, fromConfigPage);
                }
                else if (anyError)
                {
                    await NavigateHome();
                }
                else
                {
                    navigationStackService.DeleteLatestPage();
                    await NavigateTo("MaterialOverviewPage", null);
                }
            }

        }
    }

}
