/*
 * Shows the recommended settings at the end of the calibration aid flow and writes them into the
 * diary. The constructor reads the diary once from the calibration aid service. The initialisers
 * then fill the values, choose between a slide-opening field and a calibration-factor field, build
 * the commands and create read-only text fields from the values they have just set. Each time the
 * page is navigated to, OnNavigatedTo appends a new history entry built from the latest spread
 * setting and saves the diary through the diary state, calibration aid and property services. The
 * three commands then hand the diary on to spread settings, restart optimisation, or clear the
 * values and go home.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.ViewModels;
using Prism.Navigation;
using Prism.Services;
using SpreaderToolbox.CalibrationAid.Resx;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Core.Resources;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.DependencyServices.StateServiceInterface;
using SpreaderToolbox.Extensions;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;
using Resx = SpreaderToolbox.Resx.AppResources;

namespace SpreaderToolbox.ViewModels.OptimizationFolder.CalibrationAidFolder;

public class CalibrationAidResultPageViewModel : BaseViewModel
{
    private static readonly Color ICON_COLOR = Colors.FontPrimary;
    private const double ICON_SIZE = 32;

    private readonly ICalibrationAidService calibrationAidService;
    private readonly IDiaryStateService diaryStateService;
    private readonly IPropertyService propertyService;
    private readonly IMainThread _mainThread;
    
    public string PageTitle { get; set; }
    /// <summary>
    /// This has no change notification. InitializeVariables sets it once. It stays false when the
    /// slider is electronic, and also when the non-electronic branch has no slide opening.
    /// </summary>
    public bool IsSlideOpeningVisible { get; set; }

    public double? ApplicationRateValue
    {
        get => applicationRateValue;
        set => SetProperty(ref applicationRateValue, value);
    }

    public double? SpeedValue
    {
        get => speedValue;
        set => SetProperty(ref speedValue, value);
    }

    public double? SlideOpeningValue
    {
        get => slideOpeningValue;
        set => SetProperty(ref slideOpeningValue, value);
    }
        
    public double? CalibrationFactorValue
    {
        get => calibrationFactorValue;
        set => SetProperty(ref calibrationFactorValue, value);
    }
    
    public bool IsLoading
    {
        get => isLoading;
        set => SetProperty(ref isLoading, value);
    }
    public string UnitOfMeasurement { get; set; }

    public IStepIndicatorViewModel StepperModel { get; }
    public ImageSource ApplicationRateIcon { get; set; }
    public ImageSource SpeedIcon => MySpreaderIcons.SPEED.ToIconFont("myspreader_iconfont", ICON_COLOR, ICON_SIZE);
    public ImageSource SlideOpeningIcon => MySpreaderIcons.SCHIEBER.ToIconFont("myspreader_iconfont", ICON_COLOR, ICON_SIZE);
    public ImageSource CalibrationFactorIcon => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_kalibrierfaktor.png");
    public string LabelText { get; set; }

    public ImageSource RightImageSource => Icons.CLOSE.ToIconFont();
    public ICommand ShowSpreadSettingsCommand { get; set; }
    public ICommand OptimizeAgainCommand { get; set; }
    public ICommand RightImageCommand { get; set; }

    public ITextFieldViewModel CalFactorViewModel { get; set; }
    
    public ITextFieldViewModel SlideOpeningViewModel { get; set; }
    /// <summary>
    /// This is the one diary instance for the page. OnNavigatedTo changes it in place and then
    /// saves it.
    /// </summary>
    private Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.Diary diary;
    private double? applicationRateValue;
    private double? speedValue;
    private double? slideOpeningValue;
    private double? calibrationFactorValue;
    private bool isLoading;

    public CalibrationAidResultPageViewModel(IPageDialogService pageDialogService,
        INavigationStackService navigationStackService,
        ICalibrationAidService calibrationAidService, IDiaryStateService diaryStateService,
        IPropertyService propertyService, IMainThread mainThread,
        IReportService reportService) : base(pageDialogService, navigationStackService, reportService)
    {
        this.calibrationAidService = calibrationAidService;
        this.diaryStateService = diaryStateService;
        // The diary must be non-null, because InitializeVariables reads its members without a null
        // check.
        diary = this.calibrationAidService.GetDiary();
        this.propertyService = propertyService;
        _mainThread = mainThread;
        StepperModel =
            new StepIndicatorViewModel(TranslationLoader.LoadCalibrationAidTranslation("RecommendedValues"), 5, 5);
        
        // Screen keep-awake is switched off by queuing the assignment onto the main thread through
        // IMainThread.
        _mainThread.BeginInvokeOnMainThread(() => DeviceDisplay.KeepScreenOn = false);

        // Order matters here: InitializeViewModels copies the values and IsSlideOpeningVisible
        // once, so InitializeVariables must run first.
        InitializeLocales();
        InitializeVariables();
        InitializeCommands();
        InitializeViewModels();
    }

    private void InitializeLocales()
    {
        PageTitle = TranslationLoader.LoadCalibrationAidTranslation("CalibrationAid");
    }

    private void InitializeVariables()
    {
        // Only the exact value "metric" selects the metric rate icon. Any other value gets the US
        // icon, and so does a missing profile, which yields an empty string.
        UnitOfMeasurement = diary.machineProfile?.unitType ?? string.Empty;
        if (UnitOfMeasurement == "metric")
        {
            ApplicationRateIcon = MySpreaderIcons.SPREAD_RATE.ToIconFont("myspreader_iconfont", ICON_COLOR, ICON_SIZE);
        }
        else
        {
            ApplicationRateIcon = MySpreaderIcons.SPREAD_RATE_US.ToIconFont("myspreader_iconfont", ICON_COLOR, ICON_SIZE);
        }

        // A value held by the service wins over the diary's stored spread volume.
        ApplicationRateValue = calibrationAidService.GetApplicationRate() == null
            ? diary.spreadVolumne
            : calibrationAidService.GetApplicationRate();

        // A diary working speed of 0 counts as unset. With no service speed, 0 gives null and 8
        // gives 8.
        SpeedValue = calibrationAidService.GetSpeed() == null
            ? diary.workingSpeed == 0 ? null : diary.workingSpeed
            : calibrationAidService.GetSpeed();

        var calFactor = calibrationAidService.GetCalibrationFactor();
        var slideOpening = calibrationAidService.GetSlideOpening();

        // A null profile, spreader or configuration counts as not electronic and falls through to
        // the slide-opening branch.
        if (diary.machineProfile?.spreader?.configuration?.electronicSliderControl == true)
        {
            if (calFactor != null)
            {
                IsSlideOpeningVisible = false;
                // This rounds to two decimals with the default to-even midpoint rule, so 1.23456
                // becomes 1.23 and 1.125 becomes 1.12.
                CalibrationFactorValue = Math.Round((double) calFactor, 2);
            }
        }
        else
        {
            if (slideOpening != null)
            {
                IsSlideOpeningVisible = true;
                SlideOpeningValue = Math.Round((double) slideOpening, 2);
            }
        }
    }

    private void InitializeCommands()
    {
        ShowSpreadSettingsCommand = new Command(async () => { await RedirectToSpreadSettings(); });
        OptimizeAgainCommand = new Command(async () => { await OptimizeAgain(); });
        RightImageCommand = new Command(async () => { await Cancel(); });
    }

    private void InitializeViewModels()
    {
        // Both fields are display-only. A null value turns into empty text through the nullable
        // ToString. Exactly one of the two fields is visible.
        SlideOpeningViewModel = new TextFieldViewModel(leadingIconSource: SlideOpeningIcon,
            description: TranslationLoader.LoadCalibrationAidTranslation("SliderOpening"))
        {
            IsEnabled = false,
            IsVisible = IsSlideOpeningVisible,
            Text = SlideOpeningValue.ToString()
        };

        CalFactorViewModel = new TextFieldViewModel(leadingIconSource: CalibrationFactorIcon,
            description: Resx.AppResources.CalFaktor)
        {
            IsEnabled = false,
            IsVisible = !IsSlideOpeningVisible,
            Text = CalibrationFactorValue.ToString()
        };
    }

    private async Task RedirectToSpreadSettings()
    {
        IsLoading = true;
        // The diary state is initialised before the calibration values are cleared, because the
        // diary is read from the service that gets cleared. The state left by Optimise holds the
        // diary without the new entry, so it is dropped first.
        diaryStateService.CleanDiaryState();
        await diaryStateService.InitializeDiaryState(calibrationAidService.GetDiary());
        calibrationAidService.ClearAllValues();

        // The spread settings page receives a single entry whose key and value are both "cal_aid".
        var parameters = new NavigationParameters
        {
            {"cal_aid", "cal_aid"}
        };

        await NavigateTo("SpreadSettingPage", parameters);
    }

    private async Task OptimizeAgain()
    {
        // Unlike Cancel, this keeps the collected values and only flags the service before
        // returning to the further information page.
        calibrationAidService.SetOptimizingAgain();
        await NavigateTo("CalibrationAidFurtherInformationPage");
    }

    private async Task Cancel()
    {
        // The diary entry added in OnNavigatedTo has already been saved, so cancelling only clears
        // the service values.
        calibrationAidService.ClearAllValues();
        await NavigateHome();
    }

    /// <summary>
    /// As an override this returns void, so callers cannot await it. It runs on every navigation to
    /// the page, and each run that finds a spread setting appends another history entry.
    /// </summary>
    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
        base.OnNavigatedTo(parameters);

        // With no earlier tests, the initial spread setting is the base. Otherwise the last test's
        // setting is used. Either way a clone is taken, and a missing setting skips the whole
        // update.
        var spreadSetting = diary?.mobileTestKitTests == null || diary.mobileTestKitTests.Count == 0
            ? diary?.initialSpreadSetting?.Clone()
            : diary?.mobileTestKitTests?.Last()?.SpreadSetting?.Clone();
            
        if (spreadSetting != null)
        {
            var appFilterElement = diary?.materialFavorite?.appFilterElement;

            // The material is replaced by a new one that carries only the favourite's name.
            if (appFilterElement != null)
            {
                spreadSetting.material = new Selviria.SelmeRo.CommonTypes.Public.Stammdaten.Material
                {
                    name = appFilterElement.name
                };
            }

            // This writes the service's unrounded factor, null included, not the two-decimal
            // display value.
            spreadSetting.calFactor = calibrationAidService.GetCalibrationFactor();

            if (IsSlideOpeningVisible)
            {
                // This only runs in non-electronic mode with a slide opening present. It relies on
                // manualSliderPosition being non-null.
                spreadSetting.manualSliderPosition.sliderPos = calibrationAidService.GetSlideOpening();
            }
            
            // The entry is stamped with local time, the origin "abdrehprobe" and a fresh LiteDB
            // ObjectId string as its id.
            var historyElement = new Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies.HistoryElement()
            {
                SpreadSetting = spreadSetting,
                CreatedAt = DateTime.Now,
                Origin = "abdrehprobe",
                id = LiteDB.ObjectId.NewObjectId().ToString(),
                MobileTestkitValues = null
            };   
            
            // The list is created when the diary has no tests yet, so the first entry can be
            // added.
            diary.mobileTestKitTests ??= new List<Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies.HistoryElement>();
            diary.mobileTestKitTests.Add(historyElement);
            // Spread volume takes the displayed value even when that is null. Speed keeps the old
            // value when SpeedValue is null.
            diary.spreadVolumne = ApplicationRateValue;
            diary.workingSpeed = SpeedValue ?? diary.workingSpeed;
            // The updated diary goes to the diary state first, then to the calibration aid
            // service. Last, its id is stored through the property service, read via the
            // GlobalHeader1 cast.
            diaryStateService.UpdateDiary(diary);
            calibrationAidService.SaveDiary(diary);
            await propertyService.StoreDiary(((Selviria.SelmeRo.CommonTypes.Public.Common.GlobalHeader1) diary).id);
        }
    }
}
