/*
 * Turns a Diary into read-only fields for a bottom sheet: assigning Diary runs SetDiaryProperties,
 * which sets visibility flags, the application-rate unit and icon, and then the spread setting
 * picked by GetLatestSetting. Each assignment to SpreadSetting, TeleskopTypValue,
 * ApplicationRateUnit or ApplicationRateIcon goes through the local RaisePropertyChanged, which
 * copies formatted values into the disabled text field view models built in the constructor. The
 * text fields must exist before any of these setters run, so InitializeViewModels is called in the
 * constructor. The navigation bar's leading button shows the close icon and runs CloseCommand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Commands;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.ViewModels;
using Selviria.IoM.UIFramework.ViewModels.NavigationBar;
using Selviria.IoM.UIFramework.ViewModels.Overlays;
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using CommunityToolkit.Mvvm.ComponentModel;
using SpreaderToolbox.Core.Resources;
using SpreaderToolbox.Extensions;
using SpreaderToolbox.ProductDatabase.CommonTypes;
using SpreaderToolbox.Resx;
using Unit_Conversion.Enums;
using Xamarin.Forms;
using SpreaderToolbox.CalibrationAid.Resx;

namespace SpreaderToolbox.ViewModels.OptimizationFolder.CalibrationAidFolder.BottomSheets;

[ObservableObject]
internal partial class DairyDetailsBottomSheetViewModel : BottomSheetViewModel, IBottomSheetWithNavigationViewModel
{
    /// <summary>
    /// Size for every field icon here; only the close icon uses its own size of 24.
    /// </summary>
    private const double ICON_SIZE = 32;
    private static readonly Color ICON_COLOR = Colors.FontPrimary;

    #region Public properties and commands

    /// <summary>
    /// An OverlayCommand with CLOSE_AFTER, also wired to the navigation bar's leading button.
    /// </summary>
    public ICommand CloseCommand { get; set; }

    public ImageSource CloseIconSource
        => Icons.CLOSE.ToIconFont(size: 24);

    /// <summary>
    /// SetDiaryProperties runs on every assignment, even when SetProperty finds the value
    /// unchanged; assigning null leaves all earlier derived state as it was.
    /// </summary>
    public Diary Diary
    {
        get => diary;
        set 
        {
            SetProperty(ref diary, value);
            SetDiaryProperties();
        }
    }
    private Diary diary;

    public bool IsCalFactorVisible
    {
        get => isCalFactorVisible;
        set => SetProperty(ref isCalFactorVisible, value);
    }
    private bool isCalFactorVisible;

    public ImageSource CalFactorIcon
        => MySpreaderIcons.KALIBRIERFAKTOR.ToIconFont("myspreader_iconfont", ICON_COLOR, ICON_SIZE);

    public bool IsDropPointVisible
    {
        get => isDropPointVisible;
        set => SetProperty(ref isDropPointVisible, value);
    }
    private bool isDropPointVisible;

    public ImageSource DropPointIcon
        => MySpreaderIcons.EINLEITSYSTEM.ToIconFont("myspreader_iconfont", ICON_COLOR, ICON_SIZE);

    public ImageSource RotSpeedIcon
        => MySpreaderIcons.SPREAD_DISC_SPEED.ToIconFont("myspreader_iconfont", ICON_COLOR, ICON_SIZE);

    /// <summary>
    /// After SetProperty, RaisePropertyChanged copies the value into TeleskopTypViewModel.Text.
    /// </summary>
    public string TeleskopTypValue
    {
        get => teleskopTypValue;
        set 
        {
            SetProperty(ref teleskopTypValue, value);
            RaisePropertyChanged("TeleskopTypValue");
        }
    }
    private string teleskopTypValue;

    public bool IsTeleskopValueVisible
    {
        get => isTeleskopValueVisible;
        set => SetProperty(ref isTeleskopValueVisible, value);
    }
    private bool isTeleskopValueVisible;

    public ImageSource TeleskopTypIcon
    => MySpreaderIcons.TELESCOPIC_SHOVEL.ToIconFont("myspreader_iconfont", ICON_COLOR, ICON_SIZE);

    /// <summary>
    /// The unit is a constructor argument of TextFieldViewModel, so RaisePropertyChanged builds a
    /// new ApplicationRateViewModel to show a changed unit.
    /// </summary>
    public string ApplicationRateUnit
    {
        get => applicationRateUnit;
        set
        {
            SetProperty(ref applicationRateUnit, value);
            RaisePropertyChanged("ApplicationRateUnit");
        }
    }
    private string applicationRateUnit;

    public bool sectionControl;
    public bool SectionControl
    {
        get => sectionControl;
        set => SetProperty(ref sectionControl, value);
    }

    /// <summary>
    /// Like ApplicationRateUnit, a changed icon makes RaisePropertyChanged build a new
    /// ApplicationRateViewModel, because the icon is only passed at construction.
    /// </summary>
    public ImageSource ApplicationRateIcon
    {
        get => applicationRateIcon;
        set
        {
            SetProperty(ref applicationRateIcon, value);
            RaisePropertyChanged("ApplicationRateIcon");
        }
    }
    private ImageSource applicationRateIcon;

    public ImageSource EntrySpreadIcon
        => MySpreaderIcons.ON_POINT.ToIconFont("myspreader_iconfont", ICON_COLOR, ICON_SIZE);

    public ImageSource OutrySpreadIcon
        => MySpreaderIcons.OFF_POINT.ToIconFont("myspreader_iconfont", ICON_COLOR, ICON_SIZE);
    public bool IsArgusVisible
    {
        get => isArgusVisible;
        set => SetProperty(ref isArgusVisible, value);
    }
    private bool isArgusVisible;
    public bool IsTs 
    {
        get => isTs;
        set => SetProperty(ref isTs, value);
    }
    private bool isTs;

    public ImageSource ArgusIcon
        => MySpreaderIcons.WURFWINKEL.ToIconFont("myspreader_iconfont", ICON_COLOR, ICON_SIZE);

    public ImageSource FlightParIcon
        => MySpreaderIcons.WIDENING_PARAMETERS.ToIconFont("myspreader_iconfont", ICON_COLOR, ICON_SIZE);

    /// <summary>
    /// Assigning this fills all the numeric text fields through RaisePropertyChanged; null leaves
    /// the fields showing their earlier text.
    /// </summary>
    public SpreadSetting SpreadSetting
    {
        get => spreadSetting;
        set 
        {
            SetProperty(ref spreadSetting, value);
            RaisePropertyChanged("SpreadSetting");
        }
    }
    private SpreadSetting spreadSetting;

    /// <summary>
    /// Each field view model is created once with IsEnabled false, so the sheet shows values that
    /// cannot be edited; only ApplicationRateViewModel is replaced later.
    /// </summary>
    public ITextFieldViewModel CalFactorViewModel { get; set; }

    public ITextFieldViewModel DropPointViewModel { get; set; }

    public ITextFieldViewModel RotSpeedViewModel { get; set; }

    public ITextFieldViewModel TeleskopTypViewModel { get; set; }

    public ITextFieldViewModel ApplicationRateViewModel { get; set; }

    public ITextFieldViewModel EntryViewModel { get; set; }

    public ITextFieldViewModel OutryViewModel { get; set; }

    public ITextFieldViewModel ArgusViewModel { get; set; }

    public ITextFieldViewModel FlightParViewModel { get; set; }

    public INavigationBarViewModel NavigationBarViewModel { get; set; }

    #endregion

    #region CTOR
    /// <summary>
    /// InitializeViewModels must run here, because the setters that Diary triggers write into the
    /// text field view models without checking them for null, except the application-rate one.
    /// </summary>
    public DairyDetailsBottomSheetViewModel() : base(false, true, true)
    {
        CloseCommand = new OverlayCommand(closeType: OverlayCloseType.CLOSE_AFTER);
        NavigationBarViewModel = new NavigationBarViewModel(AppResources.Settings);
        NavigationBarViewModel.LeadingImageSource = CloseIconSource;
        NavigationBarViewModel.LeadingCommand = CloseCommand;

        InitializeViewModels();
    }
    #endregion

    #region Private functions
    /// <summary>
    /// Initialize all Entry views shown at the page
    /// </summary>
    private void InitializeViewModels()
    {
        CalFactorViewModel = new TextFieldViewModel(leadingIconSource: CalFactorIcon,
            trailingIconSource: null,
            description: AppResources.CalFaktor,
            trailingText: null,
            isPassword: false,
            keyboard: null,
            returnType: ReturnType.Default) { IsEnabled = false };

        DropPointViewModel = new TextFieldViewModel(leadingIconSource: DropPointIcon,
            trailingIconSource: null,
            description: AppResources.DropPoint,
            trailingText: null,
            isPassword: false,
            keyboard: null,
            returnType: ReturnType.Default)
        { IsEnabled = false };

        RotSpeedViewModel = new TextFieldViewModel(leadingIconSource: RotSpeedIcon,
            trailingIconSource: null,
            description: AppResources.RotationSpeed,
            trailingText: AppResources.UnitRotPerMinute,
            isPassword: false,
            keyboard: null,
            returnType: ReturnType.Default)
        { IsEnabled = false };

        TeleskopTypViewModel = new TextFieldViewModel(leadingIconSource: TeleskopTypIcon,
            trailingIconSource: null,
            description: AppResources.TeleskopTyp,
            trailingText: null,
            isPassword: false,
            keyboard: null,
            returnType: ReturnType.Default)
        { IsEnabled = false };

        // Built while ApplicationRateIcon and ApplicationRateUnit are still null;
        // SetDiaryProperties later assigns both, and each assignment builds a new view model with
        // the icon and unit it needs.
        ApplicationRateViewModel = new TextFieldViewModel(leadingIconSource: ApplicationRateIcon,
            trailingIconSource: null,
            description: TranslationLoader.LoadCalibrationAidTranslation("ApplicationRate"),
            trailingText: ApplicationRateUnit,
            isPassword: false,
            keyboard: null,
            returnType: ReturnType.Default)
        { IsEnabled = false };

        EntryViewModel = new TextFieldViewModel(leadingIconSource: EntrySpreadIcon,
            trailingIconSource: null,
            description: AppResources.Entry,
            trailingText: null,
            isPassword: false,
            keyboard: null,
            returnType: ReturnType.Default)
        { IsEnabled = false };

        OutryViewModel = new TextFieldViewModel(leadingIconSource: OutrySpreadIcon,
            trailingIconSource: null,
            description: AppResources.Outry,
            trailingText: null,
            isPassword: false,
            keyboard: null,
            returnType: ReturnType.Default)
        { IsEnabled = false };

        ArgusViewModel = new TextFieldViewModel(leadingIconSource: ArgusIcon,
            trailingIconSource: null,
            description: AppResources.ArgusWinkel,
            trailingText: null,
            isPassword: false,
            keyboard: null,
            returnType: ReturnType.Default)
        { IsEnabled = false };

        FlightParViewModel = new TextFieldViewModel(leadingIconSource: FlightParIcon,
            trailingIconSource: null,
            description: AppResources.FlightParameter,
            trailingText: null,
            isPassword: false,
            keyboard: null,
            returnType: ReturnType.Default) 
        { IsEnabled = false };
    }

    /// <summary>
    /// Raises no event itself; SetProperty has already notified bindings, and this method only
    /// pushes values into the text field view models. Callers pass one of four property names;
    /// other names do nothing.
    /// </summary>
    protected void RaisePropertyChanged(string propertyName = default)
    {
        if (propertyName.Equals("SpreadSetting"))
        {
            if (SpreadSetting == null)
            {
                return;
            }
            // Formats use the current culture: 1.2345 with "0.##" gives 1.23, 12.6 with "0" gives
            // 13, and 150.04 with "0.#" gives 150.
            CalFactorViewModel.Text = string.Format("{0:0.##}", SpreadSetting.calFactor);
            DropPointViewModel.Text = string.Format("{0:0}", SpreadSetting.normalSpreading.dropPoint);
            RotSpeedViewModel.Text = string.Format("{0:0}", SpreadSetting.normalSpreading.discSpeed);
            // Checked here because this field view model is replaced by the unit and icon branches
            // below, unlike the others.
            if(ApplicationRateViewModel != null)
            {
                ApplicationRateViewModel.Text = string.Format("{0:0.#}", SpreadSetting.manualSliderPosition.applicationRate);
            }
            EntryViewModel.Text = string.Format("{0:0}", SpreadSetting.normalSpreading.switchOnPoint);
            OutryViewModel.Text = string.Format("{0:0}", SpreadSetting.normalSpreading.switchOffPoint);
            ArgusViewModel.Text = string.Format("{0:0}", SpreadSetting.normalSpreading.argusAngle);
            FlightParViewModel.Text = string.Format("{0:0.#}", SpreadSetting.normalSpreading.flightParameter);
        }
        else if (propertyName.Equals("TeleskopTypValue"))
        {
            TeleskopTypViewModel.Text = TeleskopTypValue;
        }
        else if (propertyName.Equals("ApplicationRateUnit"))
        {
            // Rebuilds the field so the new unit is its trailing text, and carries the current
            // rate across; with SpreadSetting null the text is empty.
            ApplicationRateViewModel = new TextFieldViewModel(leadingIconSource: ApplicationRateIcon,
                trailingIconSource: null,
                description: TranslationLoader.LoadCalibrationAidTranslation("ApplicationRate"),
                trailingText: ApplicationRateUnit,
                isPassword: false,
                keyboard: null,
                returnType: ReturnType.Default)
            {
                Text = string.Format("{0:0.#}", SpreadSetting?.manualSliderPosition.applicationRate),
                IsEnabled = false
            };
        }
        else if (propertyName.Equals("ApplicationRateIcon"))
        {
            // Same rebuild as for the unit, so the new icon is used; the icon and unit assignments
            // in SetDiaryProperties each build one instance.
            ApplicationRateViewModel = new TextFieldViewModel(leadingIconSource: ApplicationRateIcon,
                trailingIconSource: null,
                description: TranslationLoader.LoadCalibrationAidTranslation("ApplicationRate"),
                trailingText: ApplicationRateUnit,
                isPassword: false,
                keyboard: null,
                returnType: ReturnType.Default)
            {
                Text = string.Format("{0:0.#}", SpreadSetting?.manualSliderPosition.applicationRate),
                IsEnabled = false
            };
        }
    }

    /// <summary>
    /// Resets IsTs and SectionControl first, so nothing from a previous diary carries over, then
    /// derives the flags from the machine profile before loading the spread setting.
    /// </summary>
    private void SetDiaryProperties()
    {
        if (Diary != null)
        {
            IsTs = false;
            SectionControl = false;
            // StreugutType (Duenger, SonderFein, SonderGrob) has no Mp1 class any more: every material counts.
            bool mobileTestMode = true;
            // The calibration factor is hidden when the spreader has belt-floor dosage configured
            // or its machine type is ZAX in any case; mobileTestMode is always true, so it does
            // not narrow the result.
            IsCalFactorVisible = !(Diary.machineProfile?.spreader?.configuration?.zgbBeltFloorDosage == true) && mobileTestMode
                && !string.Equals(Diary.machineProfile?.spreader?.machineType, "ZAX", StringComparison.OrdinalIgnoreCase);

            // Any machine type containing "ts" in any letter case counts as TS; a missing type
            // leaves IsTs false.
            if (Diary?.machineProfile?.spreader?.machineType != null)
            {
                IsTs = Diary.machineProfile.spreader.machineType.ToLower().Contains("ts");
            }

            // The Argus angle field is shown only for TS machines.
            IsArgusVisible = IsTs && mobileTestMode;

            // Only a unit type equal to the Metric enum name, ignoring case, selects the metric
            // unit and icon; null or any other value falls back to pounds per acre.
            if (string.Equals(Diary?.machineProfile?.unitType, MeasurementSystem.Metric.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                ApplicationRateUnit = AppResources.KiloPerHektar;
                ApplicationRateIcon = MySpreaderIcons.SPREAD_RATE.ToIconFont("myspreader_iconfont", ICON_COLOR, ICON_SIZE);
            }
            else
            {
                ApplicationRateUnit = AppResources.PoundPerAcre;
                ApplicationRateIcon = MySpreaderIcons.SPREAD_RATE_US.ToIconFont("myspreader_iconfont", ICON_COLOR, ICON_SIZE);
            }

            // Runs after the unit and icon are set, so the SpreadSetting branch writes the rate
            // into the final ApplicationRateViewModel and not one that is about to be replaced.
            GetLatestSetting();

            // TS is tested before the "v" check, so a TS type gets SectionControl true from this
            // branch whether or not it contains a "v".
            if (IsTs)
            {
                if (SpreadSetting?.boundarySpreadSettings?.Any() == true)
                {
                    // One entry per distinct blade type plus position across boundary settings;
                    // pairs "A"+"1", "A"+"1" and "B"+"2" give "A1 ,B2".
                    List<string> teleskopStrings = SpreadSetting.boundarySpreadSettings.Select(b => b.tsSystem.tsBladeType + b.tsSystem.tsBladePosition).Distinct().ToList();
                    TeleskopTypValue = string.Join(" ,", teleskopStrings);
                    IsTeleskopValueVisible = true;
                }
                else
                {
                    // TeleskopTypValue is not cleared here, so its field keeps any earlier text
                    // while hidden.
                    IsTeleskopValueVisible = false;
                }
                
                SectionControl = true;
            }
            else if (Diary.machineProfile?.spreader?.machineType?.ToLower().Contains("v") == true)
            {
                // Non-TS machine types containing "v" in any case also have section control; all
                // others get false.
                SectionControl = true;
            }
            else
            {
                SectionControl = false;
            }
        }
    }

    /// <summary>
    /// Uses the setting of the last mobile test kit test if there is one, otherwise the diary's
    /// initial setting, in both cases through Clone().
    /// </summary>
    private void GetLatestSetting()
    {
        if (Diary?.mobileTestKitTests == null || Diary.mobileTestKitTests.Count == 0)
        {
            // A null or empty test list both fall back to initialSpreadSetting; if that is null
            // too, SpreadSetting becomes null and the fields keep their earlier text.
            SpreadSetting = Diary?.initialSpreadSetting?.Clone();
        }
        else
        {
            SpreadSetting = Diary?.mobileTestKitTests?.Last()?.SpreadSetting?.Clone();
        }

        AppFilterElement appFilterElement = Diary?.materialFavorite?.appFilterElement;
        // Skipped when either is null, since the material is written onto SpreadSetting.
        if (appFilterElement != null && SpreadSetting != null) //Because of crash fix
        {
            // The material is replaced by a new one that carries only the favorite's name.
            SpreadSetting.material = new Material()
            {
                name = appFilterElement.name,
            };
        }
        // Called again because the material was set on the object after the SpreadSetting
        // assignment had already filled the fields; this refreshes them from the final object.
        RaisePropertyChanged("SpreadSetting");
    }
    #endregion
}
