/*
 * Shows four spread-test readings for a spreader, derives a coefficient of variation and a
 * recommended spread setting from them, and lets the user accept that recommendation into the
 * diary or send it to the machine over Bluetooth. On navigation the coverage grid from the
 * EasyCheck state is reduced to one value per column (Appearing, BerechneMw). UpdateRecommendation
 * then computes Vk, and Calculate writes the adjusted values into the inherited SpreadSetting,
 * starting from the baseline held in PreviousSpreadSetting. Once _isInitializing is cleared, later
 * edits of wert1–wert4 repeat that path. OptimizeSettings stores a history entry and the diary;
 * SendSpreadSetting also converts units and transfers a product set. Both announce the values
 * through the global state service, while _isOptimized and _dataIsStored track whether the current
 * recommendation has been confirmed and stored.
 */
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.SelmeRo.BasicCalculation;
using LiteDB;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies;
using CommunityToolkit.Mvvm.Input;
using Prism.Navigation;
using Prism.Services;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.DependencyServices.StateServiceInterface;
using SpreaderToolbox.Extensions;
using SpreaderToolbox.Models.Calculations;
using SpreaderToolbox.Services.ProductDatabase;
using SpreaderToolbox.Models.EventArguments;
using SpreaderToolbox.Models.Intern.ArgusXt;
using SpreaderToolbox.Models.Intern.EasyCheckModels;
using SpreaderToolbox.ProductDatabase;
using SpreaderToolbox.ProductDatabase.Mappings;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Services.ModelServices;
using SpreaderToolbox.Services.SpreaderAdjustment;
using SpreaderToolbox.ViewModels.DiaryFolder;
using Unit_Conversion.DependencyServices.ServiceInterfaces;
using Unit_Conversion.Enums;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;
using DbRef = Selviria.SelmeRo.CommonTypes.Public.Common.DbRef;
using Device = Xamarin.Forms.Device;
using DeviceInfo = Xamarin.Essentials.DeviceInfo;
using IBluetoothService = SpreaderToolbox.DependencyServices.ServiceInterfaces.IBluetoothService;
using ManualSliderPosition = Selviria.SelmeRo.CommonTypes.Public.Stofflabor.ManualSliderPosition;
using SpreadSetting = Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadSetting;
using SpreadSettingExtensions = SpreaderToolbox.Extensions.SpreadSettingExtensions;
using Statistic = Selviria.SelmeRo.BasicCalculation.Public.Statistic;
using SpreaderToolbox.Services.System;
using Selviria.IoM.UIFramework;
using Selviria.IoM.AppFramework.Core.Logging;
using Selviria.IoM.AppFramework.BLE;
using Selviria.IoM.AppFramework.BLE.Connection;
using AutoMapper;
using SpreaderToolbox.Core.Interfaces;
#pragma warning disable CS8625

namespace SpreaderToolbox.ViewModels.OptimizationFolder
{
    public class TrichterPageViewModel : BaseSpreadSettingDetailViewModel
    {
        private readonly IBluetoothService _bluetoothService;
        private readonly IGlobalStateService _globalStateService;
        private readonly ILogger _logger;
        private readonly IPropertyService _propertyService;
        private readonly IScreen _screen;
        private readonly IBleFramework _bleFramework;
        private readonly ILookupService lookupService;
        private readonly IWorkingWidthLookUpService workingWidthLookUpService;
        private readonly IUnitConverterService converterService;
        private readonly ProductPropertyMapping productPropertyMapping;
        private readonly IEmail _email;

        /// <summary>
        /// True only when the diary profile's spreader has settings machine type ZATS or machine
        /// type ZAV and the BLE framework yields a first connection. It is re-evaluated on every
        /// read, so the two event handlers below only need to raise its change notification.
        /// </summary>
        public bool bleVisible => (DiaryStateService.diaryState?.profile?.spreader?.settingsMachineType?.Equals("ZATS") == true || DiaryStateService.diaryState?.profile?.spreader?.machineType?.Equals("ZAV") == true) && _bleFramework.TryGetFirstConnection(out var _);

        /// <summary>
        /// Coverage readings keyed by grid position, taken from the EasyCheck state on navigation.
        /// This class groups them by the key's col and passes the whole map on to FinalResult.
        /// </summary>
        private Dictionary<MattPosition, double?> _coverages;
        /// <summary>
        /// Backing fields of wert1–wert4, the per-column values the recommendation is computed
        /// from. A null value makes Calculate return without a recommendation.
        /// </summary>
        private double? _pwert1;
        private double? _pwert2;
        private double? _pwert3;
        private double? _pwert4;
        /// <summary>
        /// Set once the user has confirmed a recommendation in OptimizeSettings and reset by every
        /// recalculation, so the confirmation dialog appears again only after the values change.
        /// </summary>
        private bool _isOptimized;
        private bool _isEasycheck;
        /// <summary>
        /// Per-column readings saved with each history entry. The kit_values navigation parameter
        /// can replace the list, and Calculate rebuilds it while it holds four or fewer entries.
        /// </summary>
        private List<MobileTestKitValues> _kitValues;
        /// <summary>
        /// False after every recalculation or manual edit. OptimizeSettings appends a new history
        /// entry only while it is false, and SendSpreadSetting sets it back to true.
        /// </summary>
        private bool _dataIsStored;
        private SpreadSetting previousSpreadSetting;

        /// <summary>
        /// Baseline setting the recommendation is derived from. It is also the reference for the
        /// disc-speed and throwing-direction changes reported in RaiseMobileTestKitValuesAvailable,
        /// and SpreadSettingChanged fills it.
        /// </summary>
        public SpreadSetting PreviousSpreadSetting
        {
            get => previousSpreadSetting;
            set => SetProperty(ref previousSpreadSetting, value);
        }

        /// <summary>
        /// Keeps the wert setters from recalculating while the constructor and Appearing load the
        /// four values one by one. Appearing clears it after its single explicit recalculation.
        /// </summary>
        private bool _isInitializing = true;

        public TrichterPageViewModel(IPageDialogService pageDialogService, IScreen screen,
            INavigationStackService navigationStackService, IPropertyService propertyService,
            IBluetoothService bluetoothService, IDiaryStateService diaryStateService,
            IGlobalStateService globalStateService, IDiaryService diaryService, IBleFramework bleFramework,
            ILookupService lookupService,
            IWorkingWidthLookUpService workingWidthLookUpService,
            IUnitConverterService converterService,
            ProductPropertyMapping productPropertyMapping,
            ILoggerFactory loggerFactory,
            IReportService reportService,
            IEmail email,
            IMapper mapper) : base(diaryService, diaryStateService, loggerFactory, pageDialogService, navigationStackService, reportService, mapper)
        {
            this._bluetoothService = bluetoothService;
            this._globalStateService = globalStateService;
            this._logger = loggerFactory.CreateLogger<TrichterPageViewModel>(this);
            this._bleFramework = bleFramework;
            this.lookupService = lookupService;
            this.workingWidthLookUpService = workingWidthLookUpService;
            this.converterService = converterService;
            this.productPropertyMapping = productPropertyMapping;
            _email = email;
            _propertyService = propertyService;
            _screen = screen;

            _kitValues = new List<MobileTestKitValues>();
            // Starting text until Calculate picks one of the optimisation texts.
            optimizationText = AppResources.EasyCheckOptimizationAvailable;

            // For a new test, OptimizeSettings returns false once the recommendation is stored or
            // fails validation; the page then clears the diary, EasyCheck and Easymix state and
            // returns home. A true result, from declining the confirmation, keeps the user here.
            // When a history entry is shown nothing is stored: the state is cleared and the
            // history page replaces the navigation stack.
            doneClickCommand = new AsyncRelayCommand(async () =>
            {
                if (HistoryIndex == null)
                {
                    var optimizationWasSuccessful = await this.OptimizeSettings();
                    if (!optimizationWasSuccessful)
                    {
                        DiaryStateService.CleanDiaryState();
                        DiaryStateService.ClearEasyCheckState();
                        DiaryStateService.ClearEasymixState();
                        await NavigateHome();
                    }
                }
                else
                {
                    DiaryStateService.CleanDiaryState();
                    DiaryStateService.ClearEasyCheckState();
                    DiaryStateService.ClearEasymixState();
                    await NavigateTo("DiaryHistoryPage", clearStack: true);
                }
            });
            // This command ignores the result of OptimizeSettings, so accepting through it stores
            // the recommendation but never leaves the page.
            optimizeClickCommand = new AsyncRelayCommand(OptimizeSettings);
            
            LeftImageCommand = new AsyncRelayCommand(Cancel);
            // SendSpreadSetting returns false after a successful transfer and true otherwise. For
            // a new test the page leaves for home only on success. For a history entry the state
            // is cleared in both cases, but the history page is opened only on success.
            setSettingCommand = new AsyncRelayCommand(async () =>
            {
                var sentSpreadsettings = await SendSpreadSetting();
                if (HistoryIndex == null)
                {
                    if (sentSpreadsettings == false)
                    {
                        DiaryStateService.CleanDiaryState();
                        DiaryStateService.ClearEasyCheckState();
                        DiaryStateService.ClearEasymixState();
                        await NavigateHome();
                    }
                }
                else
                {
                    DiaryStateService.CleanDiaryState();
                    DiaryStateService.ClearEasyCheckState();
                    DiaryStateService.ClearEasymixState();
                    if (sentSpreadsettings == false)
                    {
                        await NavigateTo("DiaryHistoryPage", clearStack: true);
                    }
                }
            });

            RightImageCommand = new AsyncRelayCommand(Help);
            // Any manual edit marks the values as not stored, so the next OptimizeSettings appends
            // a history entry again.
            textChangedManuallyCommand = new RelayCommand(() => { this._dataIsStored = false; });
            okIconSource = ImageSource.FromResource("SpreaderToolbox.Resources.iconHakenGruen.png");
            undefIconsSource = ImageSource.FromResource("SpreaderToolbox.Resources.Fragezeichen.png");
            // These assignments happen while _isInitializing is still true, so they do not trigger
            // a recalculation before PreviousSpreadSetting and the coverages are loaded.
            wert1 = 0;
            wert2 = 0;
            wert3 = 0;
            wert4 = 0;
            // Both handlers only refresh bleVisible when the BLE environment or connection target
            // changes. OnRemovedFromViewStack removes the subscriptions again.
            this._bleFramework.EnvironmentChanged += BleFrameworkOnEnvironmentChanged;
            this._bluetoothService.ConnectionTargetChanged += BluetoothServiceOnConnectionTargetChanged;
            PageTitle = AppResources.MobileTestKit;
            _dataIsStored = true;
        }

        private void BluetoothServiceOnConnectionTargetChanged(object sender, ConnectionStateEventArgs e)
        {
            this.RaisePropertyChanged("bleVisible");
        }

        private void BleFrameworkOnEnvironmentChanged(object sender, EventArgs e)
        {
            this.RaisePropertyChanged("bleVisible");
        }


        /// <summary>
        /// Unsubscribes the handlers added in the constructor. While they stay attached, the two
        /// services hold a reference to this view model through their events.
        /// </summary>
        public override void OnRemovedFromViewStack()
        {
            base.OnRemovedFromViewStack();
            this._bleFramework.EnvironmentChanged -= BleFrameworkOnEnvironmentChanged;
            this._bluetoothService.ConnectionTargetChanged -= BluetoothServiceOnConnectionTargetChanged;
        }

        public ImageSource LeftImageSource => Icons.ARROW_LEFT.ToIconFont("UIFrameworkIcons", null);
        public ImageSource drehzahlImage => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_streuscheibendrehszahl.png");
        public ImageSource einleitsystemImage => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_einleitsystem.png");
        public ImageSource schaufelImage => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_schaufelposition.png");
        public ImageSource hakenImage =>
            ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_hakengruen.png");
        public ImageSource RightImageSource => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_support.png");
        /// <summary>
        /// Plain auto-property without change notification, so OnNavigatedTo raises PageTitle
        /// explicitly after switching it to the EasyCheck title.
        /// </summary>
        public string PageTitle { get; set; }

        /// <summary>
        /// True when the coverage grid has more than four cells. It selects the EasyCheck title,
        /// the divide-by-ten scaling in Appearing, the origin string of history entries and the
        /// source of the published event.
        /// </summary>
        public bool isEasycheck
        {
            get => _isEasycheck;
            set { SetProperty(ref _isEasycheck, value); }
        }

        public string optimizationText { get; set; }
        public DateTime Timestamp { get; set; }
        /// <summary>
        /// Coefficient of variation of the four values, from CalcVk. Calculate compares it with its
        /// minVk threshold, and it is raised by name because this is a plain property.
        /// </summary>
        public double Vk { get; set; }

        /// <summary>
        /// Each of the four setters stores the value and, once initialisation is over, reruns the
        /// whole recommendation, so editing one field updates Vk, SpreadSetting and the texts
        /// immediately.
        /// </summary>
        public double? wert1
        {
            get => _pwert1;
            set
            {
                SetProperty(ref _pwert1, value);
                if (!_isInitializing)
                {
                    UpdateRecommendation();
                }
            }
        }

        public double? wert2
        {
            get => _pwert2;
            set
            {
                SetProperty(ref _pwert2, value);
                if (!_isInitializing)
                {
                    UpdateRecommendation();
                }
            }
        }

        public double? wert3
        {
            get => _pwert3;
            set
            {
                SetProperty(ref _pwert3, value);
                if (!_isInitializing)
                {
                    UpdateRecommendation();
                }
            }
        }

        public double? wert4
        {
            get => _pwert4;
            set
            {
                SetProperty(ref _pwert4, value);
                if (!_isInitializing)
                {
                    UpdateRecommendation();
                }
            }
        }

        /// <summary>
        /// These flags are plain properties, so every change has to be announced with
        /// RaisePropertyChanged by name, as Appearing and Calculate do.
        /// </summary>
        public bool showZAV { get; set; }
        public bool showZATS { get; set; }
        public bool tsIsVisible { get; set; }
        public string empfText => AppResources.Empfehlungen;

        public string optimizeText => AppResources.Optimiztext;
        public string finishText => AppResources.Finish;
        public bool optimizationButtonVisible { get; set; }
        public bool noOptimizationAvailable { get; set; }
        public bool schaufelKOptimizationAvailible { get; set; }
        public bool schaufelLOptimizationAvailible { get; set; }
        public bool dropPointOptimizationAvailible { get; set; }
        public bool discSpeedOptimizationAvailible { get; set; }


        public ImageSource okIconSource { get; set; }
        public ImageSource undefIconsSource { get; set; }


        public ICommand optimizeClickCommand { get; set; }
        public ICommand LeftImageCommand { get; set; }
        public ICommand doneClickCommand { get; set; }
        public ICommand RightImageCommand { get; set; }
        public ICommand textChangedManuallyCommand { get; set; }

        /// <summary>
        /// Publishes the four values together with the disc-speed and throwing-direction change
        /// between PreviousSpreadSetting and SpreadSetting. A missing value on either side makes
        /// the lifted subtraction null, which is sent as 0; disc speed 750 before and 800 now gives
        /// +50. The throwing direction is cast to int, which truncates toward zero, so 2.7 becomes
        /// 2 and -2.7 becomes -2.
        /// </summary>
        private void RaiseMobileTestKitValuesAvailable()
        {
            int? discSpeedChange = SpreadSetting?.normalSpreading?.discSpeed
                - PreviousSpreadSetting?.normalSpreading?.discSpeed;
            double? throwingDirectionChange =
                SpreadSetting?.normalSpreading?.argusAngle
                    - PreviousSpreadSetting?.normalSpreading?.argusAngle;

            this._globalStateService.RaiseMobileTestValuesAvailable(new MobileTestEventArgs
            {
                source = isEasycheck ? QualitySource.EasyCheck : QualitySource.MobileTestKit,
                value0 = wert1 ?? 0,
                value1 = wert2 ?? 0,
                value2 = wert3 ?? 0,
                value3 = wert4 ?? 0,
                persisted = true,
                resultingDiscSpeedChange = discSpeedChange ?? 0,
                resultingThrowingDirectionChange = (int)(throwingDirectionChange ?? 0),
            });
        }

        /// <summary>
        /// Stores the current setting, converts a clone where the profile's unit type is Metric,
        /// and transfers it as a product set over Bluetooth while isSync is true. The result is
        /// inverted: false after a successful transfer, and true after a failed or skipped one.
        /// setSettingCommand uses this to decide whether to leave the page.
        /// </summary>
        private async Task<bool> SendSpreadSetting()
        {
            this.isSync = true;
            var origin = isEasycheck ? "easycheck" : "trichter";

            // For a new test every send appends a history entry without checking _dataIsStored;
            // when a history entry is shown, no entry is added.
            if (HistoryIndex == null)
            {
                HistoryElement n = new HistoryElement
                {
                    SpreadSetting = SpreadSetting,
                    CreatedAt = DateTime.Now,
                    Origin = origin,
                    id = ObjectId.NewObjectId().ToString(),
                    MobileTestkitValues = _kitValues
                };

                (Diary.mobileTestKitTests ??= new List<HistoryElement>()).Add(n);
            }

            _dataIsStored = true;

            this.RaisePropertyChanged("einleitSystem");
            this.RaisePropertyChanged("rotSpeed");
            this.RaisePropertyChanged("schaufelKurz");
            this.RaisePropertyChanged("schaufelLang");
            
            // Loads the working-width lookup objects into the lookup service before the setting is
            // mapped.
            this.lookupService.SetLookupData(await this.workingWidthLookUpService.GetWorkingWidthLookUpObjects());

            // The conversions are made on the clone rather than on SpreadSetting. Each runs only
            // when the profile's unit type equals Metric, ignoring case, and a null source value
            // is converted as 0. A missing diary or machine profile makes the condition false and
            // leaves the value unchanged.
            var setting = SpreaderToolbox.Extensions.SpreadSettingExtensions.Clone(SpreadSetting);
            setting.workingWidth = (DiaryStateService?.diaryState?.diary?.machineProfile?.unitType.Equals(MeasurementSystem.Metric.ToString(), StringComparison.OrdinalIgnoreCase) == true)
                ? converterService.ConvertFeetToMeters(setting.workingWidth ?? 0)
                : setting.workingWidth;
            setting.manualSliderPosition.applicationRate = (DiaryStateService?.diaryState?.diary?.machineProfile?.unitType.Equals(MeasurementSystem.Metric.ToString(), StringComparison.OrdinalIgnoreCase) == true)
                ? converterService.ConvertPoundsPerAcreToKilogramsPerHectare(
                    setting.manualSliderPosition?.applicationRate ?? 0)
                : setting.manualSliderPosition?.applicationRate;
            setting.normalSpreading.switchOnPoint = (DiaryStateService?.diaryState?.diary?.machineProfile?.unitType.Equals(MeasurementSystem.Metric.ToString(), StringComparison.OrdinalIgnoreCase) == true)
                ? converterService.ConvertFeetToMeters(setting.normalSpreading?.switchOnPoint ?? 0)
                : setting.normalSpreading?.switchOnPoint;
            setting.normalSpreading.switchOffPoint = (DiaryStateService?.diaryState?.diary?.machineProfile?.unitType.Equals(MeasurementSystem.Metric.ToString(), StringComparison.OrdinalIgnoreCase) == true)
                ? converterService.ConvertFeetToMeters(setting.normalSpreading?.switchOffPoint ?? 0)
                : setting.normalSpreading?.switchOffPoint;
            setting.normalSpreading.flightParameter = (DiaryStateService?.diaryState?.diary?.machineProfile?.unitType.Equals(MeasurementSystem.Metric.ToString(), StringComparison.OrdinalIgnoreCase) == true)
                ? converterService.ConvertFeetToMeters(setting.normalSpreading?.flightParameter ?? 0)
                : setting.normalSpreading?.flightParameter;
            // Guarantees a material object, so the diary model's material name goes along with the
            // transferred setting.
            setting.material ??= new Selviria.SelmeRo.CommonTypes.Public.Stammdaten.Material();
            setting.material.name = DiaryModel.MaterialName;
            var success = false;
            await _propertyService.StoreDiary(Diary.id);
            // The transfer only happens with both a machine profile and a material favourite
            // filter element. Otherwise success stays false and the user gets the not-successful
            // hint.
            if (this.Diary.machineProfile != null && this.Diary?.materialFavorite?.appFilterElement != null)
            {
                try
                {
                    var productSet = productPropertyMapping.Map(new MappingInput(setting, Diary),
                        BleSyncOptions.DONT_INCLUDE_PROPERTIES);
                    // The sync token is cleared before the transfer and written only after
                    // success, so a failed transfer leaves no token from an earlier sync on the
                    // diary.
                    Diary.ClearProductDatabaseSyncToken();
                    success = await _bluetoothService.TransferProducts(productSet);
                    if (success)
                    {
                        Diary.UpdateProductDatabaseSyncToken(productSet);
                    }
                }
                catch
                {
                    // Mapping or transfer errors only queue an alert on the main thread without
                    // awaiting it. Because success stays false, the not-successful hint below
                    // follows as well.
                    Device.BeginInvokeOnMainThread(() =>
                        pageDialogService.DisplayAlertAsync(AppResources.EasyMixWarning,
                            AppResources.ArgusXTSettingsInvalidValuesMessage, AppResources.DisplayAlertOk));
                }

                // The diary is saved whether or not the transfer worked.
                this.DiaryService.UpdateDiary(Diary);
            }
            this.parameters = NavigationParameterService.AddOrUpdateParameter(this.parameters, "diary", this.Diary);
            this.parameters = NavigationParameterService.AddOrUpdateParameter(this.parameters, "end", true);
            // The values are published even when the transfer failed or was skipped.
            RaiseMobileTestKitValuesAvailable();
            isSync = false;
            // Success shows the success hint and returns false; every other path shows the failure
            // hint and returns true.
            if (success)
            {
                await pageDialogService.DisplayAlertAsync(AppResources.Hint, AppResources.BleSentSuccessfull, AppResources.DisplayAlertOk);
                return false;
            }
            else
            {
                await pageDialogService.DisplayAlertAsync(AppResources.Hint, AppResources.BleSentNotSuccessfull, AppResources.DisplayAlertOk);
                return true;
            }
        }

        /// <summary>
        /// Loads optional kit values and the coverage grid and decides EasyCheck mode by grid size,
        /// more than four cells. It then lets Appearing compute the four values and the first
        /// recommendation.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // kit_values is optional. Without it, the list from an earlier navigation or the empty
            // list from the constructor stays in place.
            if (parameters.ContainsKey("kit_values"))
            {
                _kitValues = parameters.GetValue<List<MobileTestKitValues>>("kit_values");
            }

            this._coverages = DiaryStateService.easycheckState.mattCoverage;
            isEasycheck = _coverages.Count > 4;
            if (isEasycheck)
            {
                PageTitle = AppResources.Easycheck;
            }

            Appearing();

            // Re-announces the four values and the title. PageTitle is a plain property, so this
            // is its only notification after the switch to the EasyCheck title.
            RaisePropertyChanged("wert1");
            RaisePropertyChanged("wert2");
            RaisePropertyChanged("wert3");
            RaisePropertyChanged("wert4");
            this.RaisePropertyChanged("PageTitle");
        }

        /// <summary>
        /// When a history entry is shown, the EasyCheck state is cleared before going back; for a
        /// new test it is kept.
        /// </summary>
        private async Task Cancel()
        {

            if (HistoryIndex != null)
            {
                DiaryStateService.ClearEasyCheckState();
            }
            await NavigateBack();
        }

        /// <summary>
        /// First runs OptimizeSettings, which can ask for confirmation and store the diary. It then
        /// composes a feedback email with the setup, material, setting sources, the four values and
        /// device data, and attaches the current diary as data.json inside data.zip in the cache
        /// directory. Any failure, including a platform without email support, ends in the same
        /// no-email alert.
        /// </summary>
        private async Task Help()
        {
            try
            {
                await OptimizeSettings();
                var feedback_subject = "mySpreader App Feedback";
                var feedback_body = "My Setup is: \n"
                                    + $"{DiaryStateService?.diaryState?.diary?.machineProfile?.spreader?.name} / {SpreadSetting.disc?.name} / {SpreadSetting.workingWidth} \n"
                                    + "\nI am using: \n"
                                    + $"{DiaryStateService?.diaryState?.diary?.materialFavorite?.appFilterElement?.name} : {DiaryStateService?.diaryState?.diary?.materialFavorite?.id} / {DiaryStateService?.diaryState?.diary?.materialFavorite?.appFilterElement?.country} \n"
                                    + $"{((DiaryStateService?.diaryState?.diary?.initialSpreadSetting?.sources?.Any() == true) ? string.Join("/", DiaryStateService.diaryState.diary?.initialSpreadSetting?.sources?.Select(x => $"{x?.collection}: {x?.collectionId} ==> {x?.id} \n")) : "")}"
                                    + "  \n\nThe testresult was: \n"
                                    + $"{wert1} | {wert2} | {wert3} | {wert4} \n"
                                    + "\n----------------------------------------------------------------\n\nAppVersion: " + _screen?.Version
                                    + "my device:\n"
                                    + $"{DeviceInfo.Manufacturer}\n"
                                    + $"{DeviceInfo.Model}\n"
                                    + $"{DeviceInfo.Name}\n"
                                    + $"is tablet: {DeviceInfo.Idiom}\n"
                                    + $"{DeviceInfo.Platform} {DeviceInfo.Version} {DeviceInfo.VersionString}";
                var message = new Xamarin.Essentials.EmailMessage
                {
                    Subject = feedback_subject,
                    Body = feedback_body,
                    To = new List<string> { AppResources.FeedbackMailTo }
                };
                // Without a diary in the state, the mail is composed without an attachment.
                var filePath = Path.Combine(Xamarin.Essentials.FileSystem.CacheDirectory, $"data.zip");
                var diary = DiaryStateService?.diaryState?.diary;
                if (diary != null)
                {
                    // A leftover archive is deleted and an empty file is created first, so the
                    // archive opened in Update mode starts empty and holds only the new entry.
                    if (File.Exists(filePath))
                        File.Delete(filePath);
                    File.Create(filePath).Close();
                    // The using blocks dispose writer, archive and stream in reverse order. That
                    // flushes the entry before the archive writes its directory, and closes the
                    // file before it is attached.
                    using (var zipStream = new FileStream(filePath, FileMode.Open))
                    using (var archive = new System.IO.Compression.ZipArchive(zipStream, System.IO.Compression.ZipArchiveMode.Update))
                    using (var writer = new StreamWriter(archive.CreateEntry("data.json").Open()))
                    {
                        var dataAsJson = global::Newtonsoft.Json.JsonConvert.SerializeObject(diary);
                        writer.WriteLine(dataAsJson);
                    }
                    message.Attachments.Add(new Xamarin.Essentials.EmailAttachment(filePath));
                }

                await _email.ComposeAsync(message);
            }
            catch (Xamarin.Essentials.FeatureNotSupportedException)
            {
                await pageDialogService.DisplayAlertAsync(AppResources.FeedbackNoEmailHint, AppResources.FeedbackNoEmailText, AppResources.FeedbackNoEmailButton);
            }
            catch (Exception ex)
            {
                await pageDialogService.DisplayAlertAsync(AppResources.FeedbackNoEmailHint, AppResources.FeedbackNoEmailText, AppResources.FeedbackNoEmailButton);
            }
            return;
        }

        /// <summary>
        /// Returns one value for grid column reihe from the non-null coverages in that column. That
        /// is the single value if there is one, 0 if there are none, and otherwise the 0.5
        /// percentile from Statistic.Percentile with every reading weighted 1.
        /// </summary>
        private double BerechneMw(int reihe)
        {
            // Entries whose key is null yield a null col through the null-conditional access and
            // are skipped, like null readings.
            var liste = _coverages.ToList().Where(x => x.Key?.col == reihe && x.Value != null);
            if (liste.Count() == 1)
            {
                return liste.First().Value ?? 0;
            }

            else if (liste == null || !liste.Any())
            {
                return 0;
            }
            else
            {

                return Statistic.Percentile(liste.Where(x => x.Value != null), v => v.Value ?? 0, w => 1, new[] { 0.5 })[0.5];
            }
        }


        /// <summary>
        /// Accepts the current recommendation into the diary. Returns true only when the user
        /// declines the confirmation. It returns false both after storing and when the ZATS/ZAV
        /// validation fails, and doneClickCommand leaves the page on false.
        /// </summary>
        private async Task<bool> OptimizeSettings()
        {
            // Only for settings machine type exactly ZATS or ZAV: a clone gets the same unit
            // conversions as in SendSpreadSetting, apart from the flight parameter, and is run
            // through the product mapping purely as a check. The mapped result is discarded, and
            // only an exception counts.
            if (DiaryStateService?.diaryState?.diary?.machineProfile?.spreader?.settingsMachineType is "ZATS" or "ZAV")
            {
                var setting = SpreadSettingExtensions.Clone(SpreadSetting);
                setting.workingWidth = (DiaryStateService.diaryState.diary.machineProfile.unitType.Equals(MeasurementSystem.Metric.ToString(), StringComparison.OrdinalIgnoreCase))
                    ? converterService.ConvertFeetToMeters(setting.workingWidth ?? 0)
                    : setting.workingWidth;
                setting.manualSliderPosition.applicationRate = (DiaryStateService.diaryState.diary.machineProfile.unitType.Equals(MeasurementSystem.Metric.ToString(), StringComparison.OrdinalIgnoreCase))
                    ? converterService.ConvertPoundsPerAcreToKilogramsPerHectare(setting.manualSliderPosition.applicationRate ?? 0)
                    : setting.manualSliderPosition.applicationRate;
                setting.normalSpreading.switchOnPoint = (DiaryStateService.diaryState.diary.machineProfile.unitType.Equals(MeasurementSystem.Metric.ToString(), StringComparison.OrdinalIgnoreCase))
                    ? converterService.ConvertFeetToMeters(setting.normalSpreading.switchOnPoint ?? 0)
                    : setting.normalSpreading.switchOnPoint;
                setting.normalSpreading.switchOffPoint = (DiaryStateService.diaryState.diary.machineProfile.unitType.Equals(MeasurementSystem.Metric.ToString(), StringComparison.OrdinalIgnoreCase))
                    ? converterService.ConvertFeetToMeters(setting.normalSpreading.switchOffPoint ?? 0)
                    : setting.normalSpreading.switchOffPoint;
                try
                {
                    productPropertyMapping.Map(new MappingInput(setting, DiaryStateService.diaryState.diary));
                }
                catch
                {
                    Device.BeginInvokeOnMainThread(() =>
                        pageDialogService.DisplayAlertAsync(AppResources.EasyMixWarning,
                            AppResources.ArgusXTSettingsInvalidValuesMessage, AppResources.DisplayAlertOk));
                    return false;
                }
            }

            // The outer if has no braces, so its body is the whole dialog check. The question is
            // asked only while the recommendation is unconfirmed; after a completed run
            // _isOptimized skips it until UpdateRecommendation resets the flag.
            if (!_isOptimized)

                if (!await pageDialogService.DisplayAlertAsync(AppResources.DisplayAlertQuestion,
                        AppResources.SpreadSettingValuesAccepted, AppResources.DisplayAlertYes,
                        AppResources.DisplayAlertNo))
                {
                    return true;
                }

            var origin = isEasycheck ? "easycheck" : "trichter";

            // A history entry is appended only for a new test whose values changed since the last
            // store; while a history entry is shown, none is added.
            if (!_dataIsStored && HistoryIndex == null)
            {
                HistoryElement n = new HistoryElement
                {
                    SpreadSetting = SpreadSetting,
                    CreatedAt = DateTime.Now,
                    Origin = origin,
                    id = ObjectId.NewObjectId().ToString(),
                    MobileTestkitValues = _kitValues
                };

                (Diary.mobileTestKitTests ??= new List<HistoryElement>()).Add(n);
            }

            this.RaisePropertyChanged("einleitSystem");
            this.RaisePropertyChanged("rotSpeed");
            this.RaisePropertyChanged("schaufelKurz");
            this.RaisePropertyChanged("schaufelLang");
            // The diary returned by UpdateDiary replaces the one in the diary state, and its id is
            // what gets persisted.
            Diary.lastUsage = DateTime.Now;
            var updateDiary = this.DiaryService.UpdateDiary(this.Diary);
            DiaryStateService.diaryState.diary = updateDiary;
            await _propertyService.StoreDiary(updateDiary?.id);
            this.parameters = NavigationParameterService.AddOrUpdateParameter(this.parameters, "diary", updateDiary);
            // Publishes the four values and the setting changes through the global state service
            // before the confirmed flag is set.
            RaiseMobileTestKitValuesAvailable();
            _isOptimized = true;
            return false;
        }


        /// <summary>
        /// Chooses the ZATS or ZAV layout and loads the four values from the coverage grid. It then
        /// computes the first recommendation for new tests only and ends initialisation. Any
        /// settings machine type containing TS selects the ZATS layout; anything else, including a
        /// missing profile, selects ZAV.
        /// </summary>
        private void Appearing()
        {
            var c = Diary.machineProfile;
            if (c?.spreader?.settingsMachineType?.Contains("TS") == true)

            {
                showZATS = true;
                showZAV = false;
                tsIsVisible = true;
                RaisePropertyChanged("showZATS");
                RaisePropertyChanged("showZAV");
            }
            else
            {
                tsIsVisible = false;
                showZATS = false;
                showZAV = true;
                RaisePropertyChanged("showZATS");
                RaisePropertyChanged("showZAV");
            }

            if (this._coverages != null)


            {
                // The locals shadow the properties. The this. assignments below go through the
                // setters, which do not recalculate yet because _isInitializing is still true.
                double wert1 = BerechneMw(0);
                double wert2 = BerechneMw(1);
                double wert3 = BerechneMw(2);
                double wert4 = BerechneMw(3);

                // EasyCheck readings are divided by ten, so a column value of 52 becomes 5.2;
                // grids of four or fewer cells are used as they are.
                if (_coverages?.Count > 4)
                {
                    this.wert1 = wert1 / 10.0;
                    this.wert2 = wert2 / 10.0;
                    this.wert3 = wert3 / 10.0;
                    this.wert4 = wert4 / 10.0;
                }
                else
                {
                    this.wert1 = wert1;
                    this.wert2 = wert2;
                    this.wert3 = wert3;
                    this.wert4 = wert4;
                }
            }

            // When a history entry is shown, no recalculation runs here, so the stored
            // SpreadSetting is displayed unchanged until a value is edited.
            if (HistoryIndex == null)


            {
                if (this._coverages != null)
                {
                    UpdateRecommendation();
                }
            }
            _isInitializing = false;
        }

        /// <summary>
        /// Recomputes Vk and then the recommendation, and marks the result as neither confirmed nor
        /// stored. Vk must be set first because Calculate compares it with minVk.
        /// </summary>
        private void UpdateRecommendation()
        {
            Vk = CalcVk();

            Calculate();
            _isOptimized = false;
            _dataIsStored = false;
            RaisePropertyChanged("Vk");
        }

        /// <summary>
        /// Standard deviation of the four values divided by their mean, with a null value counted
        /// as 0. A zero mean yields a non-finite double rather than an exception. Calculate returns
        /// before using Vk when either pair sums to zero or less.
        /// </summary>
        double CalcVk()
        {
            var wertListe = new List<double?> { wert1, wert2, wert3, wert4 };
            var newMean = Statistic.Mean(wertListe, x => x.GetValueOrDefault());

            var newVk = Statistic.StdDeviation(wertListe, x => x.GetValueOrDefault(), newMean) / newMean;

            return newVk;
        }

        public double? schaufelKO { get; set; }
        public double? schaufelLO { get; set; }
        public int? rotSpeedO { get; set; }
        public int? einleitSystemO { get; set; }
        public ICommand setSettingCommand { get; set; }
        bool _isSync;

        public bool isSync
        {
            get => _isSync;
            set { SetProperty(ref _isSync, value); }
        }

        public string workingWidthText => AppResources.WorkingWidth;
        public string dropPointtext => AppResources.DropPoint;
        public string vpositionText => AppResources.VPosition;
        public string rotSpeed => AppResources.RotationSpeed;
        public string argusText => AppResources.ArgusWinkel;
        public ImageSource dropPointSource => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_einleitsystem.png");

        public ImageSource rotSpeedSource =>
            ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_streuscheibendrehszahl.png");

        public ImageSource argusSource =>
            ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_wurfwinkel.png");

        public ImageSource btImageSource => ImageSource.FromResource("SpreaderToolbox.Resources.Diverses.icon_uebertrage.png");
        public ImageSource schaufelPosSource => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_schaufelposition.png");

        /// <summary>
        /// Derives the recommended setting from the four values and PreviousSpreadSetting, writes
        /// it into SpreadSetting, and then picks the optimisation text. Because the starting values
        /// come from the baseline, repeated recalculations replace each other instead of
        /// compounding.
        /// </summary>
        private void Calculate()
        {
            var newWert1 = wert1;
            var newWert2 = wert2;
            var newWert3 = wert3;
            var newWert4 = wert4;

            // There is no recommendation without all four values, or when the first or the second
            // pair sums to zero or less. In those cases the previous texts and SpreadSetting stay
            // as they are.
            if (wert1 == null || wert2 == null || wert3 == null || wert4 == null) return;
            if ((wert1 + wert2 ?? 0) <= 0 || (wert3 + wert4 ?? 0) <= 0) return;

            // When the mean is above 5, the values are rescaled to a mean of 5 with their ratios
            // kept: 8, 10, 12, 10 (mean 10) become 4, 5, 6, 5. Lower means pass through unchanged.
            var avgWert = (wert1 + wert2 + wert3 + wert4 ?? 0) / 4;

            if (avgWert > 5)
            {
                newWert1 = wert1 * 5d / avgWert;
                newWert2 = wert2 * 5d / avgWert;
                newWert3 = wert3 * 5d / avgWert;
                newWert4 = wert4 * 5d / avgWert;
            }

            if (newWert1 == null || newWert2 == null || newWert3 == null || newWert4 == null)
            {
                optimizationText = AppResources.OptimizationText;
                noOptimizationAvailable = true;
                optimizationButtonVisible = false;
                RaisePropertyChanged("noOptimizationAvailable");
                RaisePropertyChanged("optimizationButtonVisible");
                RaisePropertyChanged("optimizationText");

                return;
            }

            // FinalResult receives the normalised values plus the baseline's drop point, Argus
            // angle, disc speed, vane positions and adjustments. Its row means, positions and
            // working width feed the branches below.
            FinalResult kp = new FinalResult(_coverages, newWert1.Value, newWert2.Value, newWert3.Value,
                newWert4.Value, PreviousSpreadSetting.normalSpreading.dropPoint,
                (int?)PreviousSpreadSetting.normalSpreading.argusAngle,
                PreviousSpreadSetting.normalSpreading.discSpeed,
                (int?)PreviousSpreadSetting.normalSpreading.vnShort, (int?)PreviousSpreadSetting.normalSpreading.vnLong,
                Diary, PreviousSpreadSetting.normalSpreading.throwingAngleAdjustment, PreviousSpreadSetting.normalSpreading.discSpeedAdjustment);

            // The reference time is the shown history entry's creation time, or now if it has
            // none; for a new test it is now.
            var aktDateTime = HistoryIndex != null ? Diary.mobileTestKitTests[(int)HistoryIndex].CreatedAt ?? DateTime.Now : DateTime.Now;

            // Counts entries with origin easycheck or trichter, ignoring case, created in the 24
            // hours strictly before the reference time. The shown entry does not count itself, and
            // entries without a creation time compare false and are not counted.
            var testCount = Diary.mobileTestKitTests.Count(x =>
                (x.Origin.ToLower() is "easycheck" or "trichter") && ((x.CreatedAt > (aktDateTime - TimeSpan.FromHours(24.0)))
                                                                                    && (x.CreatedAt < aktDateTime)));

            // The acceptable Vk rises with recent tests: 0.06 with none, 0.07 with one, 0.08 with
            // two or more. With two earlier tests, a Vk of 0.075 already counts as good enough.
            var minVk = testCount switch
            {
                0 => 0.06,
                1 => 0.07,
                _ => 0.08
            };
            bool noLimitAdjustment = false;
            // The settings machine type picks the adjustment model. An unknown or missing type
            // only logs an error, and SpreadSetting keeps its values.
            switch (Diary?.machineProfile?.spreader?.settingsMachineType)
            {
                case "ZATS":
                case "ZGTS":
                    // Needs a drop point and a disc speed from FinalResult; otherwise
                    // SpreadSetting is left untouched.
                    if ((kp != null) && kp.Pe != null && kp.RotSpeed != null)
                    {
                        // The distribution is already good enough, so the baseline values are
                        // copied over. break leaves the switch here, so noLimitAdjustment stays
                        // false.
                        if (Vk < minVk)
                        {
                            optimizationButtonVisible = false;
                            einleitSystemO = kp.Pe;
                            rotSpeedO = (kp.RotSpeed != null) ? kp.RotSpeed : 0;
                            SpreadSetting.normalSpreading.dropPoint = einleitSystemO;
                            SpreadSetting.normalSpreading.argusAngle = (kp.ArgusAngle != null) ? kp.ArgusAngle : null;
                            SpreadSetting.normalSpreading.discSpeed = rotSpeedO;
                            SpreadSetting.normalSpreading.throwingAngleAdjustment = PreviousSpreadSetting.normalSpreading.throwingAngleAdjustment;
                            SpreadSetting.normalSpreading.discSpeedAdjustment = PreviousSpreadSetting.normalSpreading.discSpeedAdjustment;

                            break;
                        }

                        // ZaTsAdjustment computes a new drop point, Argus angle and disc speed
                        // from the four row means and the baseline values.
                        var za = new ZaTsAdjustment(kp.MittelWertReihe0,
                            kp.MittelWertReihe1,
                            kp.MittelWertReihe2,
                            kp.MittelWertReihe3,
                            kp.Pe!.Value,
                            kp.ArgusAngle!.Value,
                            kp.RotSpeed!.Value,
                            kp.ThrowingAngleAdjustment.GetValueOrDefault(), kp.DiscSpeedAdjustment.GetValueOrDefault());
                        einleitSystemO = za.pe;
                        rotSpeedO = za.rotSpeed;

                        // Set when the drop point or Argus angle without limit is smaller than the
                        // value applied. It selects the smaller-disc text below.
                        noLimitAdjustment = (za.peNoLimit < za.pe || za.argusNoLimit < za.argus);

                        SpreadSetting.normalSpreading.dropPoint = einleitSystemO;
                        SpreadSetting.normalSpreading.argusAngle = (int?)za.argus;
                        SpreadSetting.normalSpreading.discSpeed = rotSpeedO;
                        SpreadSetting.normalSpreading.throwingAngleAdjustment = za.ThrowingAngleAdjustment;
                        SpreadSetting.normalSpreading.discSpeedAdjustment = za.DiscSpeedAdjustment;
                    }

                    break;

                case "ZAV":
                case "ZAM":
                case "ZAMU":
                case "ZAX":
                case "ZGB":
                case "ZGBU":
                    // Machines of these types need both vane positions from FinalResult; otherwise
                    // nothing is changed.
                    if ((kp != null) && kp.SchaufelLang != null && kp.SchaufelKurz != null)
                    {
                        if (Vk < minVk)
                        {
                            optimizationButtonVisible = false;
                            schaufelKO = (kp.SchaufelKurz != null) ? kp.SchaufelKurz : null;
                            schaufelLO = (kp.SchaufelLang != null) ? kp.SchaufelLang : null;
                            rotSpeedO = (kp.RotSpeed != null) ? kp.RotSpeed : 0;
                            SpreadSetting.normalSpreading.vnShort = schaufelKO;
                            SpreadSetting.normalSpreading.vnLong = schaufelLO;
                            SpreadSetting.normalSpreading.discSpeed = rotSpeedO;

                            break;
                        }

                        // ZavZamAdjustment returns offsets that are added to the baseline vane
                        // positions.
                        var za = new ZavZamAdjustment(kp.MittelWertReihe0, kp.MittelWertReihe1, kp.MittelWertReihe2,
                            kp.MittelWertReihe3);

                        // Rounding is half to even, so 12.5 becomes 12 and 13.5 becomes 14.
                        double offsetKurz = Math.Round(((kp.SchaufelKurz ?? 0) + za.Kurz), MidpointRounding.ToEven);
                        double offsetLang = Math.Round(((kp.SchaufelLang ?? 0) + za.Lang), MidpointRounding.ToEven);

                        schaufelKO = offsetKurz;
                        schaufelLO = offsetLang;
                        rotSpeedO = (kp.RotSpeed != null) ? kp.RotSpeed : 0;

                        // Each position is clamped into the disc's range, with max checked before
                        // min, so if min exceeds max the min wins. A null limit compares false and
                        // leaves the value unclamped. A recommended short position of 22 with
                        // shortMax 20 becomes 20.
                        if (SpreadSetting.disc.shortMax < schaufelKO)
                            schaufelKO = SpreadSetting.disc.shortMax;

                        if (SpreadSetting.disc.shortMin > schaufelKO)
                            schaufelKO = SpreadSetting.disc.shortMin;

                        SpreadSetting.normalSpreading.vnShort = schaufelKO;


                        if (SpreadSetting.disc.longMax < schaufelLO)
                            schaufelLO = SpreadSetting.disc.longMax;

                        if (SpreadSetting.disc.longMin > schaufelLO)
                            schaufelLO = SpreadSetting.disc.longMin;

                        SpreadSetting.normalSpreading.vnLong = schaufelLO;
                        SpreadSetting.normalSpreading.discSpeed = rotSpeedO;
                    }

                    break;

                default:
                    _logger?.LogError(
                        $"{Diary?.machineProfile?.spreader?.settingsMachineType} not handled in Trichterpage");
                    break;
            }


            // Text priority: the smaller-disc hint first; then the no-optimisation text when Vk is
            // below the threshold, which also hides the button; then the short text with fewer
            // than three recent tests; otherwise the full text.
            noOptimizationAvailable = false;
            if (noLimitAdjustment)
            {
                optimizationText = AppResources.SmallerDiscRecommendation;
            }
            else if (Vk < minVk)
            {
                optimizationText = AppResources.OptimizationNotText;
                noOptimizationAvailable = true;
                optimizationButtonVisible = false;
            }
            else if (testCount < 3)
            {
                optimizationText = AppResources.OptimizationTextShort;
            }
            else
            {
                optimizationText = AppResources.OptimizationText;
            }

            // The list is rebuilt only while it has four or fewer entries, so a longer list
            // received through navigation is kept as it is. The four columns are placed at 0, 1/6,
            // 2/6 and 3/6 of the working width, so a width of 24 gives 0, 4, 8 and 12.
            var sc = _kitValues.Count;
            if (sc >= 0 && sc <= 4)
            {
                _kitValues.Clear();
                _kitValues.Add(new MobileTestKitValues { col = 0, value = wert1 ?? 0, distance = 0});
                _kitValues.Add(new MobileTestKitValues { col = 1, value = wert2 ?? 0, distance = (kp.WorkingWidth * 1.0 / 6.0)});
                _kitValues.Add(new MobileTestKitValues { col = 2, value = wert3 ?? 0, distance = (kp.WorkingWidth * 2.0 / 6.0)});
                _kitValues.Add(new MobileTestKitValues { col = 3, value = wert4 ?? 0, distance = (kp.WorkingWidth * 3.0 / 6.0)});
            }            
            RaisePropertyChanged("SpreadSetting");
            RaisePropertyChanged("noOptimizationAvailable");
            RaisePropertyChanged("optimizationButtonVisible");
            RaisePropertyChanged("optimizationText");
        }

        /// <summary>
        /// Sets the baseline for Calculate and for the reported changes. For history entry i &gt; 0
        /// it is the setting stored with entry i-1, for entry 0 the diary's initial setting, and
        /// for a new test the current SpreadSetting itself. It is held as a clone because Calculate
        /// writes into SpreadSetting.
        /// </summary>
        protected override void SpreadSettingChanged()
        {
            base.SpreadSettingChanged();

            if (SpreadSetting == null || Diary == null)
            {
                PreviousSpreadSetting = null;
            }
            else
            {
                var setting = HistoryIndex != null
                    ? (HistoryIndex.Value > 0 ? Diary.mobileTestKitTests[HistoryIndex.Value - 1].SpreadSetting : Diary.initialSpreadSetting)
                    : SpreadSetting;
                PreviousSpreadSetting = SpreaderToolbox.Extensions.SpreadSettingExtensions.Clone(setting);
            }
        }
    }
}
