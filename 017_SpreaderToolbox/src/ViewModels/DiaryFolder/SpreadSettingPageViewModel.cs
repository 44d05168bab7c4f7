/*
 * Backs the page that shows a diary's spread setting, lets the user edit it, and either keeps it
 * or sends it to the spreader. On navigation it takes a snapshot of the setting, loads slider
 * position factors, chooses which fields are visible from the machine configuration, and fills the
 * view through the TS or the non-TS branch, which also translate hint keys into text. Saving
 * compares a JSON copy of the setting with the copy taken at the last fill; when they differ, it
 * appends a history entry and persists the diary. The continue and send commands then navigate
 * onward or home, depending on the "opti_args" and "cal_aid" navigation parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using AutoMapper;
using LiteDB;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Navigation;
using Prism.Services;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Models;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.DependencyServices.StateServiceInterface;
using SpreaderToolbox.Extensions;
using SpreaderToolbox.ProductDatabase;
using SpreaderToolbox.ProductDatabase.CommonTypes;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Services;
using SpreaderToolbox.Services.System;
using SpreaderToolbox.Services.Features;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Selviria.IoM.AppFramework.BLE;
using Selviria.IoM.UIFramework;
using Xamarin.Forms;
using Unit_Conversion.DependencyServices.ServiceInterfaces;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadSettingDependencies;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.System;
using Microsoft.Extensions.Logging;
using Selmero.Dotnet.CalibrationFactorCalculation.Models;
using Selmero.Dotnet.CalibrationFactorCalculation.Extensions;
using Selmero.Dotnet.CalibrationFactorCalculation.Services;
using Selviria.IoM.AppFramework.BLE.Connection;
using Unit_Conversion.Enums;
using CommunityToolkit.Mvvm.ComponentModel;
using SpreaderToolbox.ProductDatabase.Models;
using SpreaderToolbox.ProductDatabase.Mappings;
using SpreaderToolbox.Core.Models.Features;
using SpreaderToolbox.Core.Resources;
using SpreaderToolbox.Units;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using BoundarySpreadSetting = Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadSettingDependencies.BoundarySpreadSetting;
using SpreadVolumeControl = Selmero.Dotnet.CalibrationFactorCalculation.Models.SpreadVolumeControl;
using SpreaderToolbox.Services.ProductDatabase;

namespace SpreaderToolbox.ViewModels.DiaryFolder
{
    /// <summary>
    /// Relies on the base class for SpreadSetting, Diary, the navigation parameters and the diary
    /// state service. The snapshot fields declared near the end of the class are shared by the fill
    /// methods, the validation and the slider recalculation.
    /// </summary>
    public class SpreadSettingPageViewModel : BaseSpreadSettingDetailViewModel
    {
        // uppercase because of data from materialfavorite 'streuscheibenart'
        private const string SPREADER_BOUNDARY_TYPE_TSSPREADER = "TSSPREADER";
        /// <summary>
        /// Each of these keys is passed to FillTsData or FillNoTsData and matched in
        /// ComposeUserHintsForBoundary, which uses it to choose the boundary sub-object whose hint
        /// keys are read. NONE matches no case there, so it produces an empty hint list.
        /// </summary>
        private const string SPREADER_BOUNDARY_TYPE_HYDRO = "HYDRO";
        private const string SPREADER_BOUNDARY_TYPE_LIMITER = "LIMITER";
        private const string SPREADER_BOUNDARY_TYPE_TSDISC = "TSDISC";
        private const string SPREADER_BOUNDARY_TYPE_NONE = "NONE";

        private readonly Selviria.IoM.AppFramework.BLE.IBleFramework _bleFramework;


        private readonly ILookupService lookupService;
        private readonly IUnitConverterService converterService;
        private readonly ProductPropertyMapping productPropertyMapping;
        private readonly IWorkingWidthLookUpService workingWidthLookUpService;
        private IBluetoothService _bluetoothService;
        private IGlobalStateService _globalStateService;
        private ISliderPositionFactorService _sliderPositionFactorService;
        private IPropertyService _propertyService;
        private IFeatureService featureService;
        private ITranslationService _translationService;
        private IUnitResolverService unitResolverService;
        private bool _editModeEnabled;
        private bool _noHisto;
        /// <summary>
        /// Filled in OnNavigatedTo and read only by CalcSlider's factor-table branch. It stays null
        /// until that load has finished.
        /// </summary>
        private IEnumerable<SliderPositionFactor> _sliderPositionFactors;
        public string PageTitle { get; }
        /// <summary>
        /// Computed again on every read. RaisePtoSpeedChanged tells the view when the disc speed or
        /// the diary may have changed it.
        /// </summary>
        public string PtoSpeed => GetPtoSpeed();
        public SpreadSettingPageViewModel(
            IPageDialogService pageDialogService,
            INavigationStackService navigationStackService,
            IDiaryService diaryService,
            IPropertyService propertyService,
            IFeatureService featureService,
            IBluetoothService bluetoothService,
            IGlobalStateService globalStateService,
            ITranslationService translationService,
            IDiaryStateService diaryStateService,
            ISliderPositionFactorService sliderPositionFactorService,
            Selviria.IoM.AppFramework.BLE.IBleFramework bleFramework,
            ILookupService lookupService,
            IUnitConverterService converterService,
            ProductPropertyMapping productPropertyMapping,
            IWorkingWidthLookUpService workingWidthLookUpService,
            ILoggerFactory loggerFactory,
            IReportService reportService,
            IUnitResolverService unitResolverService,
            IMapper mapper)
            : base(diaryService, diaryStateService, loggerFactory, pageDialogService, navigationStackService, reportService, mapper)
        {
            PageTitle = AppResources.SpreadSettingPagePageTitle;
            _bluetoothService = bluetoothService;
            _propertyService = propertyService;
            this.featureService = featureService;
            _translationService = translationService;
            _bleFramework = bleFramework;
            this.lookupService = lookupService;
            this.converterService = converterService;
            this.productPropertyMapping = productPropertyMapping;
            this.workingWidthLookUpService = workingWidthLookUpService;
            _globalStateService = globalStateService;
            _sliderPositionFactorService = sliderPositionFactorService;
            this.unitResolverService = unitResolverService;

            // Only when this feature is supported are BLE environment and connection changes
            // subscribed, so that BleVisible is refreshed. No page of this version declares it.
            var f_202311_06 = featureService.Features.FirstOrDefault(f => f.FeatureType == FeatureType.ArgusVariabelRotationSpeedOnly)?.IsSupported == true;
            // Waits for the lookup objects, so the lookup service already holds working widths
            // before CalcSlider converts an imperial width through GetRealWorkingWidths.
            // SendSpreadSetting loads them again before every transfer.
            lookupService.SetLookupData(workingWidthLookUpService.GetWorkingWidthLookUpObjects().Result);
            // Set to true here because OnNavigatedTo can only clear it: it keeps the flag only
            // while it is still true, there is no gear position and the machine type is not "ZAX".
            IsCalFactor = true;

            ContinueButtonText = AppResources.SpreadSettingPageLeave;

            ContinueCommand = new AsyncRelayCommand(DoContinue);
            LeftImageCommand = new AsyncRelayCommand(Close);
            SetSettingCommand = new AsyncRelayCommand(SendSpreadSetting);
            CalcSliderCommand = new RelayCommand(CalcSliderIfChanged);
            // Pressing the button in edit mode acts as a save. It validates, reloads the view, and
            // stays in edit mode only when validation failed. Outside edit mode, pressing it only
            // switches edit mode on.
            SetEditMode = new AsyncRelayCommand(async () =>
            {
                if (EditModeEnabled)
                {
                    var valid = ValidateChanges();
                    await FillUiWithData();
                    EditModeEnabled = !valid;
                }
                else
                {
                    EditModeEnabled = true;
                }
            });
            // Any other unit type keeps the "km/h" default from the property initializer. The
            // comparison ignores case, so "imperial" also matches.
            if (string.Equals(diaryStateService.diaryState.diary.machineProfile.unitType, MeasurementSystem.IMPERIAL.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                SpeedUnit = "mp/h";
            }

            // Fixed for the lifetime of the view model. Any unit type that does not match
            // IMPERIAL, ignoring case, is treated as metric for the switch-on and switch-off unit
            // texts.
            CurrentMeasurementSystem = diaryStateService.diaryState.diary.machineProfile.unitType.Equals(MeasurementSystem.IMPERIAL.ToString(), StringComparison.OrdinalIgnoreCase) ? MeasurementSystem.IMPERIAL : MeasurementSystem.METRIC;

            // Starts as true. OnNavigatedTo clears it only when the navigation parameters contain
            // "cal_aid".
            NoHisto = true;

            if (f_202311_06)
            {
                _bleFramework.EnvironmentChanged += BleFrameworkOnEnvironmentChanged;
                _bluetoothService.ConnectionTargetChanged += CurrentConnectionOnTargetChanged;
            }
        }

        /// <summary>
        /// Removes both handlers whether or not the constructor added them. Removing a handler that
        /// was never added to a C# event has no effect.
        /// </summary>
        public override void OnRemovedFromViewStack()
        {
            base.OnRemovedFromViewStack();
            _bleFramework.EnvironmentChanged -= BleFrameworkOnEnvironmentChanged;
            _bluetoothService.ConnectionTargetChanged -= CurrentConnectionOnTargetChanged;
        }


        /// <summary>
        /// BleVisible has no backing field and is computed when read, so raising the change is
        /// enough to make the view query the connection again.
        /// </summary>
        private void BleFrameworkOnEnvironmentChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(nameof(BleVisible));
        }


        private void CurrentConnectionOnTargetChanged(object sender, ConnectionStateEventArgs e)
        {
            RaisePropertyChanged(nameof(BleVisible));
        }


        private MeasurementSystem CurrentMeasurementSystem { get; }
        public string SwitchOnPointUnit => unitResolverService.ResolveUnitText(CurrentMeasurementSystem, MeasurementType.DISTANCE);
        public string SwitchOffPointUnit => unitResolverService.ResolveUnitText(CurrentMeasurementSystem, MeasurementType.DISTANCE);
        public string SpeedUnit { get; set; } = "km/h";

        /// <summary>
        /// SetProperty returns true only when the value actually changes, so the setting and PTO
        /// speed notifications fire only on a real switch.
        /// </summary>
        public bool EditModeEnabled
        {
            get => _editModeEnabled;
            set
            {
                if (SetProperty(ref _editModeEnabled, value))
                {
                    RaisePropertyChanged(nameof(SpreadSetting));
                    RaisePtoSpeedChanged();
                }
            }
        }

        public bool NoHisto
        {
            get => _noHisto;
            set => SetProperty(ref _noHisto, value);
        }


        public ICommand ContinueCommand { get; set; }
        public ICommand LeftImageCommand { get; }
        public ICommand SetSettingCommand { get; set; }
        public ICommand CalcSliderCommand { get; set; }
        public ICommand SetEditMode { get; set; }

        /// <summary>
        /// Reads the profile of the diary state, not the diary itself. For example, a
        /// settingsMachineType of "ZATS" with no open BLE connection yields false, and any other
        /// machine type yields false before the connection is checked.
        /// </summary>
        public bool BleVisible
        {
            get
            {
                var configuration = DiaryStateService.diaryState.profile;
                if (configuration?.spreader?.settingsMachineType?.Equals("ZATS") != true &&
                    configuration?.spreader?.machineType?.Equals("ZAV") != true)
                {
                    return false;
                }

                var visible = _bleFramework.TryGetFirstConnection(out var _);
                return visible;
            }
        }

        private string _hinweisText;

        public string HinweisText
        {
            get => _hinweisText;
            set => SetProperty(ref _hinweisText, value);
        }

        private string _streugutType;

        public string StreugutType
        {
            get => _streugutType;
            set => SetProperty(ref _streugutType, value);
        }
        /// <summary>
        /// IsTs is a plain auto-property, so FillUiWithData raises this change itself after it sets
        /// IsTs.
        /// </summary>
        public bool ArgusVisible => IsTs;

        private List<KeyValuePair<string, string>> _userHints;

        public List<KeyValuePair<string, string>> UserHints
        {
            get => _userHints;
            set => SetProperty(ref _userHints, value);
        }

        /// <summary>
        /// Each of these returns the first boundary setting whose type matches, ignoring case. It
        /// yields null when the setting, its boundary list or a match is missing.
        /// RaiseBoundarySettingsChanged refreshes all three.
        /// </summary>
        public BoundarySpreadSetting EdgeSpreading => SpreadSetting?.boundarySpreadSettings?.FirstOrDefault(setting => setting.type.Equals("randstreuen", StringComparison.InvariantCultureIgnoreCase));
        public BoundarySpreadSetting BorderSpreading => SpreadSetting?.boundarySpreadSettings?.FirstOrDefault(setting => setting.type.Equals("grenzstreuen", StringComparison.InvariantCultureIgnoreCase));
        public BoundarySpreadSetting DitchSpreading => SpreadSetting?.boundarySpreadSettings?.FirstOrDefault(setting => setting.type.Equals("grenzgrabenstreuen", StringComparison.InvariantCultureIgnoreCase));

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Taken before anything can be edited. This snapshot is the baseline for the ShowOld
            // flags in the fill methods and for CalcSliderIfChanged.
            OldSpreadSetting = SpreadSetting.Clone();

            // The "cal_aid" parameter also changes DoContinue, which then skips saving, and Close,
            // which then goes straight home.
            if (parameters?.ContainsKey("cal_aid") == true)
            {
                NoHisto = false;
            }

            if (parameters.ContainsKey("opti_args"))
            {
                ContinueButtonText = AppResources.Next;
            }

            // FillUiWithData switches these back, both on success and in its catch block, so the
            // view leaves the loading state even after an error.
            DataLoading = true;
            DataLoaded = false;

            RaisePropertyChanged(nameof(BleVisible));


            Diary diary = DiaryStateService.diaryState?.diary;

            // Aufgrund von ModelId 401
            string mType = diary?.machineProfile?.spreader?.machineType == "ZGBP" ? "ZAM" : diary?.machineProfile?.spreader?.machineType;

            IEnumerable<SliderPositionFactor> _sliderPositionFactors =
                await _sliderPositionFactorService.GetSliderPositionFactors(f => f.machineType.Equals(mType))
                    .ConfigureAwait(false);

            // The local variable above has the same name as the field, so "this." is needed to
            // store the result in the field that CalcSlider reads.
            this._sliderPositionFactors = _sliderPositionFactors;

            // A missing configuration counts as no electronic slider control: the manual slider
            // position is then shown and the working speed is hidden.
            ShowManualSliderPosition = !(this.DiaryStateService.diaryState?.diary?.machineProfile?.spreader
                ?.configuration?.electronicSliderControl ?? false);
            ShowWorkingSpeed = this.DiaryStateService.diaryState?.diary?.machineProfile?.spreader?.configuration
                ?.electronicSliderControl ?? false;
            ShowGearPosition = this.DiaryStateService.diaryState?.diary?.machineProfile?.spreader?.configuration
                ?.zgbBeltFloorDosage ?? false;
            IsCalFactor = !ShowGearPosition && IsCalFactor &&
                          !string.Equals(this.DiaryStateService.diaryState?.diary?.machineProfile?.spreader?.machineType,
                              "ZAX", StringComparison.OrdinalIgnoreCase);

            // Any unit type other than METRIC, ignoring case and including a missing one, selects
            // the feet icon and the pound-per-acre text.
            if (string.Equals(this.DiaryStateService.diaryState?.diary?.machineProfile?.unitType,
                    MeasurementSystem.METRIC.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                WorkingWidthSource = ImageSource.FromResource("SpreaderToolbox.Resources.Icons.working_width_meters.png");
                ApplicationRateText = AppResources.KiloPerHektar;
            }
            else
            {
                WorkingWidthSource = ImageSource.FromResource("SpreaderToolbox.Resources.Icons.working_width_feet.png");
                ApplicationRateText = AppResources.PoundPerAcre;
            }

            // Runs before the material check, so the page is filled before the possible alert for
            // fine special material appears.
            await FillUiWithData();

            // Only the fine special type shows an alert, on the main thread after a one-second
            // wait. The coarse and fertiliser types only set the label, and any other type leaves
            // StreugutType as it was.
            StreugutType type = SpreaderToolbox.ProductDatabase.CommonTypes.AppFilterElementExtensions.GetStreugutType(this.DiaryStateService.diaryState?.diary?.materialFavorite
                ?.appFilterElement);

            switch (type)
            {
                case Selviria.SelmeRo.CommonTypes.Public.Common.StreugutType.SonderFein:
                    this.StreugutType = AppResources.StreugutTypeFein;

                    await System.Threading.Tasks.Task.Delay(1000);
                    await Xamarin.Forms.Device.InvokeOnMainThreadAsync(async () => await this.pageDialogService.DisplayAlertAsync(AppResources.Hint, AppResources.SchneckenkornWarnung, AppResources.DisplayAlertOk).ConfigureAwait(true));

                    break;
                case Selviria.SelmeRo.CommonTypes.Public.Common.StreugutType.SonderGrob:
                    this.StreugutType = AppResources.StreugutTypeGrob;

                    break;
                case Selviria.SelmeRo.CommonTypes.Public.Common.StreugutType.Duenger:
                    this.StreugutType = AppResources.StreugutTypeDuenger;

                    break;
            }
        }

        /// <summary>
        /// Rounds to the nearest multiple of 5. For example, a disc speed of 720 gives 720 / 1.33 =
        /// 541.35, divided by 5 is 108.27, rounded is 108, times 5 is 540, shown as "540". Without
        /// a disc speed it returns an empty string.
        /// </summary>
        private string GetPtoSpeed()
        {
            int? discSpeed = SpreadSetting?.normalSpreading?.discSpeed;
            if (discSpeed.HasValue)
            {
                return (Math.Round(discSpeed.Value / 1.33 / 5, MidpointRounding.AwayFromZero) * 5).ToString("N0");
            }

            return "";
        }

        /// <summary>
        /// Without "cal_aid", it validates and asks whether the values are accepted. If they are,
        /// it makes this diary the active one, then records the last usage and saves. Navigation
        /// then follows "opti_args", or the states are cleared and the app returns home.
        /// </summary>
        private async Task DoContinue()
        {
            // The comparison with false means a null parameter collection skips this save block,
            // just as a present "cal_aid" does.
            if (parameters?.ContainsKey("cal_aid") == false)
            {
                var valid = ValidateChanges();
                if (EditModeEnabled)
                {
                    await FillUiWithData();
                }

                // An invalid mapping or a failed comparison stops here and leaves the user on the
                // page. Any refresh for edit mode has already happened above.
                if (!valid || Diary == null)
                {
                    return;
                }

                var valuesAccepted = await AskForValuesAccepted();

                if (valuesAccepted)
                {
                    // The active diary id is stored and the global change is raised only when no
                    // id is stored yet or the stored one differs from this diary's id.
                    if (_propertyService.LoadDiary() == null ||
                    _propertyService.LoadDiary()?.Equals(Diary?.id) == false)
                    {
                        if (Diary?.id != null)
                            _propertyService?.StoreDiary(Diary.id);
                        _globalStateService?.RaiseActiveDiaryChanged();
                    }
                }
                else
                {
                    // After the values are declined, Yes keeps the user on the page without
                    // saving. No falls through to recording the last usage, saving and navigating.
                    var decition =
                        await pageDialogService.DisplayAlertAsync(AppResources.DisplayAlertQuestion,
                            AppResources.QuestionStayHere, AppResources.DisplayAlertYes, AppResources.DisplayAlertNo);

                    if (decition)
                        return;
                }

                Diary.lastUsage = DateTime.Now;
                DiaryService.UpdateDiary(Diary);
            }

            if (parameters?.ContainsKey("opti_args") == true)
            {
                // A value of 0 opens the photo page and 1 opens the hopper page. Any other value
                // navigates nowhere and does not clear the diary state.
                switch (parameters.GetValue<int>("opti_args"))
                {
                    case 0:
                        await NavigateTo("EasycheckPhotoPage");
                        break;
                    case 1:
                        await NavigateTo("TrichterPage");
                        break;
                }
            }
            else
            {
                // All three states are cleared before going home, so the next diary workflow
                // starts empty.
                DiaryStateService.CleanDiaryState();
                DiaryStateService.ClearEasymixState();
                DiaryStateService.ClearEasyCheckState();
                await NavigateHome();
            }
        }

        /// <summary>
        /// Only an "opti_args" flow on a settingsMachineType of "ZATS" can show the warning dialog.
        /// For example, argusTwin and windControl both true give the two texts joined by ", " in
        /// place of "{{placeHolder}}". Every other case asks the plain acceptance question. Yes
        /// returns true.
        /// </summary>
        private async Task<bool> AskForValuesAccepted()
        {
            bool result = false;
            if (parameters?.ContainsKey("opti_args") == true)
            {
                if (Diary.machineProfile.spreader.settingsMachineType.Equals("ZATS", StringComparison.OrdinalIgnoreCase))
                {
                    string warnings = "";
                    if (Diary.machineProfile.spreader.configuration.argusTwin == true)
                    {
                      warnings = AppResources.ArgusTwin;
                    }

                    if (Diary.machineProfile.spreader.configuration.windControl == true)
                    {
                        warnings = string.IsNullOrEmpty(warnings) ? AppResources.WindControl : warnings + ", " + AppResources.WindControl;
                    }

                    if (string.IsNullOrEmpty(warnings))
                    {
                        result = await pageDialogService.DisplayAlertAsync(AppResources.DisplayAlertQuestion,
                        AppResources.SpreadSettingValuesAccepted, AppResources.DisplayAlertYes, AppResources.DisplayAlertNo);
                    } else
                    {
                        warnings = AppResources.EasycheckWindAndArgusWarning.Replace("{{placeHolder}}", warnings);
                        result = await pageDialogService.DisplayAlertAsync((AppResources.EasyMixWarning), 
                        warnings, AppResources.DisplayAlertYes, AppResources.DisplayAlertNo);
                    }
                }
                else
                {
                    result = await pageDialogService.DisplayAlertAsync(AppResources.DisplayAlertQuestion,
                    AppResources.SpreadSettingValuesAccepted, AppResources.DisplayAlertYes, AppResources.DisplayAlertNo);
                }
            }
            else
            {
                result = await pageDialogService.DisplayAlertAsync(AppResources.DisplayAlertQuestion,
                AppResources.SpreadSettingValuesAccepted, AppResources.DisplayAlertYes, AppResources.DisplayAlertNo);
            }

            return result;
        }

        /// <summary>
        /// Rebuilds the hint text, picks the TS or non-TS branch, raises the flags the view depends
        /// on, and finally recalculates the slider. Any exception is logged, and the page is still
        /// marked as loaded.
        /// </summary>
        private async Task FillUiWithData()
        {
            try
            {
                var userSetting = _propertyService?.LoadUserSetting();

                if (DiaryStateService.diaryState?.diary?.machineProfile?.spreader != null)
                {
                    MachineConfiguration configuration = DiaryStateService.diaryState.diary?.machineProfile?.spreader.configuration;
                    SectionControl = false;

                    // The hint keys come from the diary's initial spread setting, not from the
                    // setting being edited.
                    List<string> hintKeys = DiaryStateService.diaryState.diary?.initialSpreadSetting?.normalSpreading
                        ?.userHint;

                    HinweisText = string.Empty;
                    if (hintKeys?.Any() == true)
                    {
                        foreach (var key in hintKeys)
                        {
                            if (string.IsNullOrEmpty(key)) continue;

                            Expression<Func<Translation, bool>> predicate = t => t.key.Equals(key);
                            // Looks up the user's language first and falls back to "en".
                            // Translations are joined with " - ", so keys translating to "X" and
                            // "Y" give "X - Y". If a later key has no translation in either
                            // language, the text ends in " - ".
                            string translation = (await _translationService.GetTranslations(predicate))?.FirstOrDefault()
                                ?.localisations?.Where(x => x != null && x.locale?.Equals(userSetting?.Language) == true)
                                .FirstOrDefault()?.translationValue;

                            if (string.IsNullOrEmpty(translation))
                            {
                                translation = (await _translationService.GetTranslations(predicate))?.FirstOrDefault()?.localisations
                                    ?.FirstOrDefault(x => x != null && x.locale?.Equals("en") == true)?.translationValue;
                            }

                            if (string.IsNullOrEmpty(HinweisText))
                            {
                                HinweisText = translation;
                            }
                            else
                            {
                                HinweisText += " - " + translation;
                            }
                        }
                    }

                    // The test ignores case: "ZATS" lower-cases to "zats", which contains "ts", so
                    // it takes the TS branch. SectionControl must be true before FillTsData runs.
                    // For non-TS types, FillNoTsData overwrites the "v" result with
                    // configuration.sectionControl, so that result only remains when the
                    // configuration is null.
                    if (Diary?.machineProfile?.spreader?.machineType != null)
                        if (Diary.machineProfile.spreader.machineType.ToLower().Contains("ts") || Diary.machineProfile.spreader.machineType.ToLower().Contains("tx"))
                        {
                            SectionControl = true;
                            await FillTsData(SPREADER_BOUNDARY_TYPE_TSSPREADER).ConfigureAwait(true);
                            IsTs = true;
                            IsNoTs = false;
                        }
                        else
                        {
                            if (Diary.machineProfile.spreader.machineType.ToLower().Contains("v"))
                                SectionControl = true;
                            IsTs = false;
                            IsNoTs = true;
                            if (configuration != null)
                            {
                                // The boundary key is chosen in priority order: hydro, then
                                // limiter, then border spread disc, then none.
                                if (configuration.hydro == true)
                                    await FillNoTsData(SPREADER_BOUNDARY_TYPE_HYDRO).ConfigureAwait(true);
                                else if (configuration.limiter == true)
                                    await FillNoTsData(SPREADER_BOUNDARY_TYPE_LIMITER).ConfigureAwait(true);
                                else if (configuration.borderSpreadDisc == true)
                                    await FillNoTsData(SPREADER_BOUNDARY_TYPE_TSDISC).ConfigureAwait(true);
                                else
                                    await FillNoTsData(SPREADER_BOUNDARY_TYPE_NONE).ConfigureAwait(true);
                            }
                        }
                }

                // IsTs, IsNoTs and SectionControl are plain auto-properties, so their change
                // notifications are raised by hand here and after the try block.
                RaisePropertyChanged(nameof(IsTs));
                RaisePropertyChanged(nameof(IsNoTs));
                RaisePropertyChanged(nameof(ArgusVisible));
                RaisePropertyChanged(nameof(Diary.machineProfile));

                DataLoading = false;
                DataLoaded = true;

                // Runs only after a successful fill. An exception skips the slider recalculation
                // but still marks the data as loaded.
                CalcSlider();
            }
            catch (Exception e)
            {
                Logger.LogError("Error : " + DateTime.Now.ToString("O") + " || Error occured in LoadDiscsAndMT, DiaryPage || Error-Message: " + e.Message + " || Stacktrace: " + e.StackTrace);
                DataLoading = false;
                DataLoaded = true;
            }
            RaisePropertyChanged(nameof(SectionControl));
        }

        /// <summary>
        /// Copies the current setting into _clone, which is the baseline for ValidateChanges. It
        /// then builds the hints and compares each value with the navigation snapshot. A ShowOld
        /// flag turns on only when both values exist and differ by more than 0.1. For example, a
        /// width of 24 against 24.05 shows nothing, while 24 against 27 shows the old value.
        /// </summary>
        private async Task FillTsData(string boundary)
        {
            this._clone = SpreadSetting.Clone();

            await ComposeUserHintsForBoundary(SpreadSetting, boundary);

            if (this.Diary == null || this.SpreadSetting == null)
            {
                await pageDialogService.DisplayAlertAsync(AppResources.DisplayAlertError, AppResources.SpreadSettingPageNoData, AppResources.DisplayAlertOk);
                await Close();
            }

            // The Argus angle is only read when argusTwin is set. Otherwise _argusAngle keeps
            // whatever value it had before.
            _argus = this.Diary?.machineProfile?.spreader?.configuration?.argusTwin ?? false;

            _workingWidth = SpreadSetting?.workingWidth;
            _dropPoint = SpreadSetting?.normalSpreading?.dropPoint;
            var discSpeed = SpreadSetting?.normalSpreading?.discSpeed;
            // Switch-on and switch-off points are only read when section control is on, which the
            // caller sets for TS and TX spreaders before this runs.
            if (SectionControl)
            {
                _entryPoint = SpreadSetting?.normalSpreading?.switchOnPoint;
                _outryPoint = SpreadSetting?.normalSpreading?.switchOffPoint;
            }

            if (_argus)
            {
                _argusAngle = SpreadSetting?.normalSpreading?.argusAngle;
            }

            int? oldDiscSpeed = null;
            if (OldSpreadSetting != null)
            {
                _oldWorkingWidth = OldSpreadSetting.workingWidth;
                _oldDropPoint = OldSpreadSetting.normalSpreading?.dropPoint;
                oldDiscSpeed = OldSpreadSetting.normalSpreading?.discSpeed;
                _oldEntryPoint = OldSpreadSetting.normalSpreading?.switchOnPoint;
                _oldOutryPoint = OldSpreadSetting.normalSpreading?.switchOffPoint;
                _oldArgusAngle = OldSpreadSetting.normalSpreading?.argusAngle;
            }

            // Nothing in this class sets the ShowOld flags back to false, so once a difference has
            // been shown it stays shown for later fills.
            if (_oldWorkingWidth != null && _workingWidth != null && Math.Abs(_oldWorkingWidth.Value - _workingWidth.Value) > 0.1)
            {
                this.ShowOldWorkingWidth = true;
            }

            if (_oldDropPoint != null && _dropPoint != null && Math.Abs(_oldDropPoint.Value - _dropPoint.Value) > 0.1)
            {
                this.ShowOldDropPoint = true;
            }

            if (_oldEntryPoint != null && _entryPoint != null && Math.Abs(_oldEntryPoint.Value - _entryPoint.Value) > 0.1)
            {
                this.ShowOldEntryPoint = true;
            }

            if (_oldOutryPoint != null && _outryPoint != null && Math.Abs(_oldOutryPoint.Value - _outryPoint.Value) > 0.1)
            {
                this.ShowOldOutryPoint = true;
            }

            if (oldDiscSpeed != null && discSpeed != null && Math.Abs(oldDiscSpeed.Value - discSpeed.Value) > 0.1)
            {
                this.ShowOldRotationSpeed = true;
            }

            if (_oldArgusAngle != null && _argusAngle != null && Math.Abs(_oldArgusAngle.Value - _argusAngle.Value) > 0.1)
            {
                this.ShowOldArgusAngle = true;
            }

            RaisePropertyChanged(nameof(ShowOldWorkingWidth));
            RaisePropertyChanged(nameof(ShowOldDropPoint));
            RaisePropertyChanged(nameof(ShowOldEntryPoint));
            RaisePropertyChanged(nameof(ShowOldOutryPoint));
            RaisePropertyChanged(nameof(ShowOldRotationSpeed));
            RaisePropertyChanged(nameof(ShowOldArgusAngle));
        }

        /// <summary>
        /// Unlike the TS branch, it takes SectionControl from the configuration and builds the VLN
        /// text as "short/long". For example, 3 and 5 give "3/5", and two missing values give "/".
        /// </summary>
        private async Task FillNoTsData(string boundary)
        {
            this._clone = SpreadSetting.Clone();
            await ComposeUserHintsForBoundary(SpreadSetting, boundary);

            SectionControl = Diary?.machineProfile?.spreader?.configuration?.sectionControl ?? false;

            _argus = this.Diary?.machineProfile?.spreader?.configuration?.argusTwin ?? false;

            _workingWidth = SpreadSetting?.workingWidth;
            _vln = $"{SpreadSetting?.normalSpreading?.vnShort}/{SpreadSetting?.normalSpreading?.vnLong}";
            // A missing disc speed counts as 720 here. An old speed of 720 against a missing
            // current speed raises no flag, while an old speed of 800 does.
            var discSpeed = SpreadSetting?.normalSpreading?.discSpeed ?? 720;
            if (SectionControl)
            {
                _entryPoint = SpreadSetting?.normalSpreading?.switchOnPoint;
                _outryPoint = SpreadSetting?.normalSpreading?.switchOffPoint;
            }

            if (_argus)
            {
                _argusAngle = SpreadSetting.normalSpreading.argusAngle;
            }

            int? oldDiscSpeed = null;
            if (OldSpreadSetting != null)
            {
                _oldWorkingWidth = OldSpreadSetting.workingWidth;
                _oldVln = $"{OldSpreadSetting.normalSpreading?.vnShort}/{OldSpreadSetting.normalSpreading?.vnLong}";
                oldDiscSpeed = OldSpreadSetting.normalSpreading.discSpeed;
                _oldEntryPoint = OldSpreadSetting.normalSpreading.switchOnPoint;
                _oldOutryPoint = OldSpreadSetting.normalSpreading.switchOffPoint;
                _oldArgusAngle = OldSpreadSetting.normalSpreading.argusAngle;
            }

            if (_oldWorkingWidth != null && _workingWidth != null && Math.Abs(_oldWorkingWidth.Value - _workingWidth.Value) > 0.1)
            {
                this.ShowOldWorkingWidth = true;
            }

            if (_oldDropPoint != null && _dropPoint != null && Math.Abs(_oldDropPoint.Value - _dropPoint.Value) > 0.1)
            {
                this.ShowOldDropPoint = true;
            }

            if (_oldEntryPoint != null && _entryPoint != null && Math.Abs(_oldEntryPoint.Value - _entryPoint.Value) > 0.1)
            {
                this.ShowOldEntryPoint = true;
            }

            if (_oldOutryPoint != null && _outryPoint != null && Math.Abs(_oldOutryPoint.Value - _outryPoint.Value) > 0.1)
            {
                this.ShowOldOutryPoint = true;
            }

            if (oldDiscSpeed != null && Math.Abs(oldDiscSpeed.Value - discSpeed) > 0.1)
            {
                this.ShowOldRotationSpeed = true;
            }

            if (_oldArgusAngle != null && _argusAngle != null && Math.Abs(_oldArgusAngle.Value - _argusAngle.Value) > 0.1)
            {
                this.ShowOldArgusAngle = true;
            }

            // Compares the VLN texts as strings. For example, "3/5" against "3/6" shows the old
            // value.
            if (this._oldVln != null && !this._oldVln.Equals(this._vln))
            {
                if (this._oldVln != null)
                {
                    this.ShowOldVln = true;
                }
            }

            RaisePropertyChanged(nameof(SectionControl));
            RaisePropertyChanged(nameof(ShowOldWorkingWidth));
            RaisePropertyChanged(nameof(ShowOldVln));
            RaisePropertyChanged(nameof(ShowOldEntryPoint));
            RaisePropertyChanged(nameof(ShowOldOutryPoint));
            RaisePropertyChanged(nameof(ShowOldRotationSpeed));
            RaisePropertyChanged(nameof(ShowOldArgusAngle));
        }

        /// <summary>
        /// Replaces UserHints with a new list on every call instead of adding to it. With no
        /// boundary settings, or with the NONE key, the list is empty.
        /// </summary>
        private async Task ComposeUserHintsForBoundary(SpreadSetting spreadSetting, string type)
        {
            var userSetting = _propertyService?.LoadUserSetting();
            List<KeyValuePair<string, string>> tmp = new List<KeyValuePair<string, string>>();

            if (spreadSetting?.boundarySpreadSettings?.Any() == true)
            {
                foreach (var setting in spreadSetting.boundarySpreadSettings)
                {
                    switch (type)
                    {
                        case SPREADER_BOUNDARY_TYPE_TSSPREADER:
                            if (setting?.tsSystem?.userHint != null)
                            {
                                // Each hint pair is keyed by the boundary setting's type, so the
                                // view can group hints by boundary.
                                tmp.AddRange(await ConsumeStringList(setting?.tsSystem?.userHint, userSetting, setting.type));
                            }
                            break;
                        case SPREADER_BOUNDARY_TYPE_HYDRO:
                            if (setting?.hydro?.userHint != null)
                            {
                                tmp.AddRange(await ConsumeStringList(setting?.hydro?.userHint!, userSetting, setting.type));
                            }
                            break;
                        case SPREADER_BOUNDARY_TYPE_LIMITER:
                            if (setting?.limiter?.userHint != null)
                            {
                                tmp.AddRange(await ConsumeStringList(setting?.limiter?.userHint!, userSetting, setting.type));
                            }
                            break;
                        case SPREADER_BOUNDARY_TYPE_TSDISC:
                            if (setting?.boundaryDisc?.userHint != null)
                            {
                                tmp.AddRange(await ConsumeStringList(setting.boundaryDisc?.userHint!, userSetting, setting.type));
                            }
                            break;
                    }
                }
            }

            this.UserHints = tmp;
        }

        /// <summary>
        /// Empty or null keys are skipped. Each remaining key runs at most two translation queries:
        /// the user's language, then "en". A key found in neither is still added, with a null
        /// value.
        /// </summary>
        private async Task<List<KeyValuePair<string, string>>> ConsumeStringList(List<string> keys, UserSetting userSetting, string boundaryType)
        {
            List<KeyValuePair<string, string>> temp = new List<KeyValuePair<string, string>>();

            if (keys != null)
            {
                foreach (var key in keys)
                {
                    if (string.IsNullOrEmpty(key))
                        continue;
                    Expression<Func<Translation, bool>> predicate = t => t.key.Equals(key);
                    var translation = (await _translationService.GetTranslations(predicate))?.FirstOrDefault()?.localisations?.Where(x => x != null && x.locale?.Equals(userSetting?.Language) == true).FirstOrDefault()?.translationValue;
                    if (string.IsNullOrEmpty(translation))
                    {
                        translation = (await _translationService.GetTranslations(predicate))?.FirstOrDefault()?.localisations?.Where(x => x != null && x.locale?.Equals("en") == true).FirstOrDefault()?.translationValue;
                    }

                    temp.Add(new KeyValuePair<string, string>(boundaryType, translation));
                }
            }

            return temp;
        }

        /// <summary>
        /// A null parameter collection fails the comparison with false and goes straight home, just
        /// as "cal_aid" does. Otherwise an open edit is announced as cancelled before the base
        /// close runs.
        /// </summary>
        protected override async Task Close()
        {
            if (parameters?.ContainsKey("cal_aid") == false)
            {
                if (EditModeEnabled)
                {
                    await pageDialogService.DisplayAlertAsync(AppResources.EasyMixWarning, AppResources.CancelEditingSetting, AppResources.DisplayAlertOk);
                }
                await base.Close();
            }
            else
            {
                await NavigateHome();
            }
        }

        /// <summary>
        /// Set while a transfer is running, so SendSpreadSetting returns at once if it is started
        /// again.
        /// </summary>
        public bool IsSync
        {
            get => _isSync;
            set => SetProperty(ref _isSync, value);
        }
        /// <summary>
        /// Works on a metric copy of the setting and maps it to products without properties, then
        /// sends them over Bluetooth. A thrown exception shows the invalid-values alert and a false
        /// result shows the failure alert; both stay on the page. A success stores the diary,
        /// validates and navigates like DoContinue.
        /// </summary>
        private async Task SendSpreadSetting()
        {
            var isHidden = await featureService.ShowFeatureHidingIfRequired("BluetoothPage");
            if (isHidden)
                return;

            // The flag is checked and set with no await in between, so a second start that
            // overlaps the first sees the flag and stops.
            if (IsSync)
                return;
            IsSync = true;
            // The copy keeps the metric conversion from changing the setting that the view shows.
            var fooSpreadSetting = SpreadSetting.Clone();

            lookupService.SetLookupData(await workingWidthLookUpService.GetWorkingWidthLookUpObjects());
            // convert to metric
            if (Diary.machineProfile.unitType.Equals(MeasurementSystem.IMPERIAL.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                fooSpreadSetting.ConvertToMetric(converterService);
            }

            bool workingResult;
            try
            {
                var mappingInput = new MappingInput(fooSpreadSetting, Diary);
                var products = productPropertyMapping.Map(mappingInput, BleSyncOptions.DONT_INCLUDE_PROPERTIES);
                // The sync token is cleared before the transfer and only renewed after
                // TransferProducts succeeds. If the transfer fails or throws, the diary keeps no
                // token that claims it was synchronised.
                Diary.ClearProductDatabaseSyncToken();

                workingResult = await _bluetoothService.TransferProducts(products);

                if (workingResult)
                    Diary.UpdateProductDatabaseSyncToken(products);
            }
            catch
            {
                IsSync = false;
                await Device.InvokeOnMainThreadAsync(async () => await this.pageDialogService.DisplayAlertAsync(AppResources.EasyMixWarning, AppResources.ArgusXTSettingsInvalidValuesMessage, AppResources.DisplayAlertOk).ConfigureAwait(true));
                return;
            }
            IsSync = false;

            if (workingResult)
            {
                await pageDialogService.DisplayAlertAsync(AppResources.Hint, AppResources.BleSentSuccessfull, AppResources.DisplayAlertOk);
            }
            else
            {
                await pageDialogService.DisplayAlertAsync(AppResources.Hint, AppResources.BleSentNotSuccessfull, AppResources.DisplayAlertOk);
                return;
            }

            // Reached only after a successful transfer. The diary becomes the active one without
            // the acceptance question that DoContinue asks.
            _propertyService.StoreDiary(Diary.id);

            ValidateChanges();

            if (EditModeEnabled)
            {
                await this.FillUiWithData();
            }

            // Puts the updated diary into the parameters, so the next page receives the version
            // that holds the new sync token.
            this.parameters = NavigationParameterService.AddOrUpdateParameter(this.parameters, "diary", this.Diary);

            if (parameters.ContainsKey("opti_args"))
            {
                switch (parameters.GetValue<int>("opti_args"))
                {
                    case 0:
                        await this.NavigateTo("EasycheckPhotoPage");
                        break;
                    case 1:
                        await this.NavigateTo("TrichterPage");
                        break;
                    default:
                        break;

                }
            }
            else
            {
                DiaryStateService.CleanDiaryState();
                DiaryStateService.ClearEasymixState();
                DiaryStateService.ClearEasyCheckState();
                await NavigateHome();
            }
        }

        /// <summary>
        /// First checks that the setting can be mapped. Then it compares the compact JSON of _clone
        /// with the current setting. A difference adds a history entry and replaces Diary with the
        /// saved copy. It returns false on a mapping failure or an exception, and true otherwise,
        /// even when nothing changed.
        /// </summary>
        private bool ValidateChanges()
        {
            if (!ValidatePropertyMapping())
            {
                return false;
            }

            string clone;
            string spreadSettingString;
            try
            {
                clone = JObject.FromObject(_clone).ToString(Formatting.None);
                spreadSettingString = JObject.FromObject(SpreadSetting).ToString(Formatting.None);
                if (!clone.Equals(spreadSettingString))
                {
                    // The history entry holds its own clone, so later edits to SpreadSetting do
                    // not change the recorded history. A diary without a list gets one.
                    if (Diary != null) Diary.mobileTestKitTests ??= new List<HistoryElement>();
                    Diary?.mobileTestKitTests?.Add(new HistoryElement
                    {
                        SpreadSetting = SpreadSetting.Clone(),
                        MobileTestkitValues = null,
                        CreatedAt = DateTime.Now,
                        Origin = "setting",
                        id = ObjectId.NewObjectId().ToString()
                    });
                    Diary = DiaryService.UpdateDiary(Diary);
                }
            }
            catch (Exception e)
            {
                Logger?.LogError("SpreadSettingPageViewModel: failed with " + e.Message, e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only settingsMachineType "ZATS" or "ZAV" is checked; every other type passes. The
        /// mapping is run on a metric copy only to see whether it throws. A throw shows the
        /// invalid-values alert on the main thread and returns false.
        /// </summary>
        private bool ValidatePropertyMapping()
        {
            var diary = DiaryStateService.diaryState?.diary;
            var settingsMachineType = diary?.machineProfile?.spreader?.settingsMachineType;
            if (settingsMachineType == "ZATS" || settingsMachineType == "ZAV")
            {
                var fooSpreadSetting = SpreadSetting.Clone();

                // convert to metric - if we want to transfer to product db, conversion is required, because we always need metric
                if (DiaryStateService.diaryState.diary.machineProfile.unitType.Equals(MeasurementSystem.IMPERIAL.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    fooSpreadSetting.ConvertToMetric(converterService);
                }

                try
                {
                    var mappingInput = new MappingInput(fooSpreadSetting, diary);
                    productPropertyMapping.Map(mappingInput);
                    return true;
                }
                catch
                {
                    Device.BeginInvokeOnMainThread(async () => await this.pageDialogService.DisplayAlertAsync(AppResources.EasyMixWarning, AppResources.ArgusXTSettingsInvalidValuesMessage, AppResources.DisplayAlertOk).ConfigureAwait(true));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns without change when there is no manual slider object, when any machine type
        /// contains "ts", when calFactor is missing, or when width, speed or rate is missing.
        /// Otherwise it converts imperial inputs to metric and computes through the belt-floor
        /// calculation or the factor table, then writes the result back onto the setting.
        /// </summary>
        private void CalcSlider()
        {
            if (SpreadSetting?.manualSliderPosition is null)
            {
                return;
            }

            if (this.SpreadSetting?.machineTypes?.Any(x => x?.ToLower()?.Contains("ts") == true) == true)
            {
                return;
            }

            if (SpreadSetting.calFactor is null)
            {
                return;
            }

            if (SpreadSetting?.manualSliderPosition?.workingWidth is null || 
                SpreadSetting?.manualSliderPosition?.workingSpeed is null ||
                SpreadSetting?.manualSliderPosition?.applicationRate is null)
            {
                return;
            }


            // The slider calculation uses the current working width of the setting, or keeps its
            // own when the setting has none.
            SpreadSetting.manualSliderPosition.workingWidth = SpreadSetting.workingWidth ?? SpreadSetting.manualSliderPosition.workingWidth;

            bool? zgb = Diary?.machineProfile?.spreader?.configuration?.zgbBeltFloorDosage;

            string mType = Diary?.machineProfile?.spreader?.settingsMachineType;

            bool mks = string.Equals(Diary.machineProfile.unitType, MeasurementSystem.METRIC.ToString(), StringComparison.OrdinalIgnoreCase);

            this.Logger.LogInformation("SpreadSettingPageViewModel: " + SpreadSetting.weight1L.ToString());

            SpreadVolumeControl result;
            if (zgb == true)
            {
                SpreadVolumeControl svc = new SpreadVolumeControl();
                // An imperial width is mapped through the lookup's real widths rather than
                // converted arithmetically. When the lookup yields nothing, FirstOrDefault
                // supplies the type's default.
                var workingWidth = mks ? SpreadSetting.manualSliderPosition.workingWidth.Value : this.lookupService.GetRealWorkingWidths(new double[] { SpreadSetting.manualSliderPosition.workingWidth.Value }, MeasurementSystem.IMPERIAL.ToString()).FirstOrDefault();
                var speed = mks ? SpreadSetting.manualSliderPosition.workingSpeed.Value : this.converterService.ConvertMilesPerHourToKilometersPerHour(SpreadSetting.manualSliderPosition.workingSpeed.Value);
                var rate = mks ? SpreadSetting.manualSliderPosition.applicationRate.Value : this.converterService.ConvertPoundsPerAcreToKilogramsPerHectare(SpreadSetting.manualSliderPosition.applicationRate.Value);
                // This branch does not use calFactor. A missing litre weight counts as 1.
                result = svc.GetZgBSlider(workingWidth, speed, rate, SpreadSetting.weight1L ?? 1);
            }
            else
            {
                // Uses the factors loaded on navigation and the slider function description of the
                // diary's material favourite.
                result = SliderPositionCalculation.GetSliderPosition(_sliderPositionFactors, mType,
                    mks ? SpreadSetting.manualSliderPosition.workingWidth.Value : this.lookupService.GetRealWorkingWidths(new double[] { SpreadSetting.manualSliderPosition.workingWidth.Value }, MeasurementSystem.IMPERIAL.ToString()).FirstOrDefault(),
                    mks ? SpreadSetting.manualSliderPosition.workingSpeed.Value : this.converterService.ConvertMilesPerHourToKilometersPerHour(SpreadSetting.manualSliderPosition.workingSpeed.Value),
                    mks ? SpreadSetting.manualSliderPosition.applicationRate.Value : this.converterService.ConvertPoundsPerAcreToKilogramsPerHectare(SpreadSetting.manualSliderPosition.applicationRate.Value),
                    SpreadSetting.calFactor.Value, 
                    DiaryStateService.diaryState.diary.materialFavorite.appFilterElement.sliderPositionFunctionDescription);
            }
            // An invalid or missing result only shows a hint. Its values are still written below,
            // so a null result clears the slider position, gear, validity and max values.
            if (result is null || result.IsValid == false)
            {
                Device.BeginInvokeOnMainThread(async () => await this.pageDialogService.DisplayAlertAsync(AppResources.Hint, AppResources.CannotCalcSlider, AppResources.DisplayAlertOk).ConfigureAwait(true));
            }
            else
            {
                // A valid result is copied with the slider position rounded to one decimal, for
                // example 12.37 becomes 12.4.
                result = new SpreadVolumeControl()
                {
                    SliderPosition = Math.Round(result?.SliderPosition ?? 0, 1),
                    GearPosition = result.GearPosition,
                    IsMax = result.IsMax,
                    IsValid = result.IsValid
                };
            }


            SpreadSetting.manualSliderPosition.sliderPos = result?.SliderPosition;
            SpreadSetting.manualSliderPosition.gearPosition = result?.GearPosition;
            SpreadSetting.manualSliderPosition.isValid = result?.IsValid;
            SpreadSetting.manualSliderPosition.isMax = result?.IsMax;

            RaisePropertyChanged(nameof(SpreadSetting.manualSliderPosition.sliderPos));
            RaisePropertyChanged(nameof(SpreadSetting.manualSliderPosition.isValid));
            RaisePropertyChanged(nameof(SpreadSetting.manualSliderPosition.isMax));
            RaisePropertyChanged(nameof(SpreadSetting));
        }

        /// <summary>
        /// A new setting can change the PTO speed and all three boundary lookups, so all of them
        /// are refreshed after the base handling.
        /// </summary>
        protected override void SpreadSettingChanged()
        {
            base.SpreadSettingChanged();
            RaisePtoSpeedChanged();
            RaiseBoundarySettingsChanged();
        }

        /// <summary>
        /// ShowPtoSpeed depends on the diary's hydro flag, so a new diary refreshes both PTO
        /// properties.
        /// </summary>
        protected override void DiaryChanged()
        {
            base.DiaryChanged();
            RaisePtoSpeedChanged();
        }

        private void RaisePtoSpeedChanged()
        {
            RaisePropertyChanged(nameof(PtoSpeed));
            RaisePropertyChanged(nameof(ShowPtoSpeed));
        }
        
        private void RaiseBoundarySettingsChanged()
        {
            RaisePropertyChanged(nameof(EdgeSpreading));
            RaisePropertyChanged(nameof(BorderSpreading));
            RaisePropertyChanged(nameof(DitchSpreading));
        }

        private bool _isSync = false;
        /// <summary>
        /// Plain auto-properties without notification. FillTsData and FillNoTsData raise their
        /// changes after comparing.
        /// </summary>
        public bool ShowOldWorkingWidth { get; set; } = false;
        public bool ShowOldDropPoint { get; set; } = false;
        public bool ShowOldVln { get; set; } = false;
        public bool ShowOldRotationSpeed { get; set; } = false;
        /// <summary>
        /// Pairs of current and old values filled by FillTsData and FillNoTsData for the ShowOld
        /// comparisons. They keep their values between fills.
        /// </summary>
        private double? _workingWidth;
        private double? _oldWorkingWidth;
        private double? _dropPoint;
        private double? _oldDropPoint;
        private string _vln;
        private string _oldVln;
        private double? _entryPoint;
        private double? _oldEntryPoint;
        private double? _outryPoint;
        private double? _oldOutryPoint;
        private double? _argusAngle;
        private double? _oldArgusAngle;
        private bool _argus;
        public bool ShowOldEntryPoint { get; set; } = false;
        public bool ShowOldOutryPoint { get; set; } = false;
        public bool ShowOldArgusAngle { get; set; } = false;

        /// <summary>
        /// Hidden only when hydro is true. A null Diary gives null, which is not true, so the PTO
        /// speed is then shown.
        /// </summary>
        public bool ShowPtoSpeed => Diary?.machineProfile.spreader.configuration.hydro != true;


        /// <summary>
        /// Set together in FillUiWithData, with IsNoTs always the opposite of IsTs, and raised
        /// there by hand.
        /// </summary>
        public bool IsTs { get; set; } = false;
        public bool IsNoTs { get; set; } = false;

        private bool _dataLoaded;
        private bool _dataLoading;

        /// <summary>
        /// Always set as a pair: loading true and loaded false on navigation, and the reverse when
        /// the fill finishes or fails.
        /// </summary>
        public bool DataLoaded
        {
            get => _dataLoaded;
            set => SetProperty(ref _dataLoaded, value);
        }

        public bool DataLoading
        {
            get => _dataLoading;
            set => SetProperty(ref _dataLoading, value);
        }

        /// <summary>
        /// Recomputed on each fill and raised by hand at the end of FillUiWithData and
        /// FillNoTsData.
        /// </summary>
        public bool SectionControl { get; set; }

        #region Icons

        public ImageSource IconSpreaderSource => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_streuer.png");

        private ImageSource workingWidthSource;

        /// <summary>
        /// Set in OnNavigatedTo to the meters or feet icon, depending on the diary's unit type.
        /// </summary>
        public ImageSource WorkingWidthSource
        {
            get => workingWidthSource;
            set => SetProperty(ref workingWidthSource, value);
        }

        public ImageSource CalFactorSource => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_kalibrierfaktor.png");

        public ImageSource SliderSource => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_ausbringmenge_streuer_mechanisch.png");

        public ImageSource DropPointSource => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_einleitsystem.png");

        public ImageSource RotSpeedSource => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_streuscheibendrehszahl.png");

        public ImageSource PtoSpeedSource => ResourceLoader.PowerTakeShaftIcon;

        public ImageSource EntrySpreadSource => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_einschaltpunkt.png");

        public ImageSource OutrySpreadSource => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_ausschaltpunkt.png");

        public ImageSource ArgusSource => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_wurfwinkel.png");

        public ImageSource SchaufelPosSource => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_schaufelposition.png");

        public ImageSource FlightParSource => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_wurfweite.png");

        public ImageSource LeftImageSource => Icons.ARROW_LEFT.ToIconFont("UIFrameworkIcons", null, 24d);
        public ImageSource KghaSource => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_ausbringmenge.png");
        public ImageSource SpeedSource => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_geschwindigkeit.png");

        private string continueButtonText;
        private bool _showManualSliderPosition;
        private bool _showWorkingSpeed;
        private bool _isCalFactor;
        private bool _showGearPosition;


        public ImageSource PencilSource => ImageSource.FromResource("SpreaderToolbox.Resources.ButtonIcons.icon_edit.png");
        public ImageSource PencilCancelSource => ImageSource.FromResource("SpreaderToolbox.Resources.ButtonIcons.icon_save.png");

        #endregion

        public string ContinueButtonText
        {
            get => this.continueButtonText;
            set => this.SetProperty(ref this.continueButtonText, value);
        }

        public bool ShowManualSliderPosition
        {
            get => this._showManualSliderPosition;
            set => this.SetProperty(ref this._showManualSliderPosition, value);
        }
        public bool ShowWorkingSpeed
        {
            get => this._showWorkingSpeed;
            set => this.SetProperty(ref this._showWorkingSpeed, value);
        }

        public bool IsCalFactor
        {
            get => this._isCalFactor;
            set => this.SetProperty(ref this._isCalFactor, value);
        }

        public bool ShowGearPosition
        {
            get => this._showGearPosition;
            set => this.SetProperty(ref this._showGearPosition, value);
        }

        private string applicationRateText;
        /// <summary>
        /// OldSpreadSetting is taken once per navigation and drives the ShowOld flags and
        /// CalcSliderIfChanged. _clone is taken again at every fill, so ValidateChanges only sees
        /// edits made since the last fill.
        /// </summary>
        private SpreadSetting _oldSpreadSetting;
        private SpreadSetting _clone;

        public string ApplicationRateText
        {
            get => applicationRateText;
            set => SetProperty(ref applicationRateText, value);
        }

        public SpreadSetting OldSpreadSetting
        {
            get => _oldSpreadSetting;
            set => SetProperty(ref _oldSpreadSetting, value);
        }

        /// <summary>
        /// Compares against the navigation snapshot. Without a cal factor it checks the drop point,
        /// disc speed, switch points and width. With one it checks the manual speed, width, rate
        /// and factor. For example, a rate changed from 100 to 120 with a cal factor set triggers
        /// CalcSlider.
        /// </summary>
        private void CalcSliderIfChanged()
        {
            if (SpreadSetting is not null && OldSpreadSetting is not null)
            { 
                if (SpreadSetting?.calFactor is null)
                {
                    if (SpreadSetting?.normalSpreading?.dropPoint == OldSpreadSetting?.normalSpreading?.dropPoint &&
                        SpreadSetting?.normalSpreading?.discSpeed == OldSpreadSetting?.normalSpreading?.discSpeed &&
                        SpreadSetting?.normalSpreading?.switchOnPoint == OldSpreadSetting?.normalSpreading?.switchOnPoint &&
                        SpreadSetting?.normalSpreading?.switchOffPoint == OldSpreadSetting?.normalSpreading?.switchOffPoint &&
                        SpreadSetting?.workingWidth == OldSpreadSetting?.workingWidth)
                    {
                        return;
                    }

                }
                else
                {
                    var workingSpeed = SpreadSetting?.manualSliderPosition?.workingSpeed;
                    var oldWorkingSpeed = OldSpreadSetting?.manualSliderPosition?.workingSpeed;
                    var workingWidth = SpreadSetting?.manualSliderPosition?.workingWidth;
                    var oldWorkingWidth = OldSpreadSetting?.manualSliderPosition?.workingWidth;

                    var applicationRate = SpreadSetting?.manualSliderPosition?.applicationRate;
                    var oldApplicationRate = OldSpreadSetting?.manualSliderPosition?.applicationRate;

                    var calFactor = SpreadSetting?.calFactor;
                    var oldCalFactor = OldSpreadSetting?.calFactor;
                    if (workingSpeed == oldWorkingSpeed && workingWidth == oldWorkingWidth && applicationRate == oldApplicationRate && calFactor == oldCalFactor)
                    {
                        return;
                    }
                }

                CalcSlider();
            }
        }
    }
}
