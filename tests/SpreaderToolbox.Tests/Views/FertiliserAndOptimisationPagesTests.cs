using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.UserDependencies;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadSettingDependencies;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.DependencyServices.StateServiceInterface;
using SpreaderToolbox.Synchronization.Data;
using SpreaderToolbox.Synchronization.Models;
using SpreaderToolbox.Views.MaterialFolder;
using SpreaderToolbox.Views.OptimizationFolder;
using SpreaderToolbox.Views.OptimizationFolder.CalibrationAidFolder;
using SpreaderToolbox.Views.OptimizationFolder.CameraFolder;
using Xamarin.Forms;

namespace SpreaderToolbox.Tests.Views;

/// <summary>
/// The fertiliser and optimisation pages open from navigation with their view models bound, for a
/// diary of a ZA-TS spreader in the diary state (as the diary list leaves it).
/// </summary>
public class FertiliserAndOptimisationPagesTests
{
    /// <summary>
    /// All view tests share one toolbox, so each test sets its state through OpenDiary.
    /// </summary>
    internal static readonly SharedToolbox Toolbox = SharedToolbox.Instance;

    /// <summary>
    /// Each call builds a new diary, so a test can change its copy without touching another's.
    /// </summary>
    public static Diary Diary() => new()
    {
        id = "wheat",
        guid = "wheat",
        name = "Wheat",
        spreadVolumne = 300,
        workingSpeed = 12,
        machineProfile = new MachineProfile
        {
            id = "zats1",
            unitType = "METRIC",
            workingWidths = new List<double> { 24 },
            spreader = new Spreader { machineType = "ZATS", settingsMachineType = "ZATS", name = "ZA-TS 1", discs = new(), configuration = new MachineConfiguration { electronicSliderControl = true } },
        },
        materialFavorite = new MaterialFavorite { id = "kas", appFilterElement = Material("KAS 27", "kas") },
        initialSpreadSetting = new SpreadSetting
        {
            workingWidth = 24,
            calFactor = 1.0,
            disc = new Disc { type = "VX6", name = "VX6" },
            manualSliderPosition = new ManualSliderPosition { sliderPos = 150 },
            normalSpreading = new NormalSpreading { dropPoint = 5, discSpeed = 900, argusAngle = 20 },
        },
        mobileTestKitTests = new(),
    };

    /// <summary>
    /// These are the figures of KAS in the calculation test, with the ZATS machine type the diary's
    /// spreader has.
    /// </summary>
    public static AppFilterElement Material(string name, string id) => new()
    {
        id = id, countryRelId = id, name = name, country = "DE", machineTypes = new List<string> { "ZATS" },
        acWinkel50 = 30, kdMittel = 3.0, weight1L = 1.0, massAma = 100, acWeite50 = 63.5, calFactor = 1.0, n = 27,
    };

    /// <summary>The diary in the diary state, the calibration aid and an empty EasyCheck, as opening a diary sets them.</summary>
    public static async Task<Diary> OpenDiary()
    {
        var state = Toolbox.Resolve<IDiaryStateService>();
        var properties = Toolbox.Resolve<SpreaderToolbox.Core.Services.IPropertyService>();
        // The state is cleared first, since a previous test may have left another diary or EasyMix
        // items in it.
        state.CleanDiaryState();
        var diary = Diary();
        // DE matches the country of the seeded materials.
        await Toolbox.App.OnMain(() => properties.StoreUserSetting(new SpreaderToolbox.Core.Models.UserSetting { Country = "DE" }));
        // The catalogue below is kept per profile id, so the id stored here must be the diary
        // profile's.
        await Toolbox.App.OnMain(() => properties.StoreProfiles(diary.machineProfile.id));
        // What the sync fills: the slider position table and the profile's fertiliser catalogue.
        await Toolbox.Resolve<IDatabaseRegistry>().GetOrOpen(ContentGroup.Basic)!.GetCollection<SliderPositionFactor>().UpsertAsync(new[]
        {
            new SliderPositionFactor { id = "f0", machineType = "ZATS", factor = 0, value = 0 },
            new SliderPositionFactor { id = "f1", machineType = "ZATS", factor = 150, value = 300 },
        });
        await Toolbox.Resolve<IDatabaseRegistry>().GetOrOpenCollection<AppFilterElement>(ContentGroup.GetAppFilterElement(diary.machineProfile.id))!
            .UpsertAsync(new[] { Material("KAS 27", "kas"), Material("Kornkali", "kali") });
        // The EasyCheck and EasyMix states are set after the diary state.
        await Toolbox.App.OnMain(() => state.InitializeDiaryState(diary));
        state.InitializeEasyCheckState();
        state.InitializeEasymix(null, false);
        // The aid gets the same object that is returned, so tests see the aid's changes on their
        // diary.
        Toolbox.Resolve<ICalibrationAidService>().SaveDiary(diary);
        return diary;
    }

    /// <summary>
    /// Each route here must open a page of that name bound to its view model.
    /// </summary>
    public static TheoryData<string> Pages => new()
    {
        nameof(MaterialChooserPage), nameof(SearchPage), nameof(EasyMixPage), nameof(EasycheckPhotoPage), nameof(TrichterPage),
        nameof(ImagePage), nameof(ChooseOptimizationPage), nameof(CalibrationAidOperationSelectionPage), nameof(CameraBasePage),
        nameof(CalibrationAidOpeningVersionPage), nameof(CalibrationAidSearchForTerminalPage), nameof(CalibrationAidEnterCalibrationFactorPage),
        nameof(CalibrationAidBucketVolumePage), nameof(CalibrationAidTimerPage), nameof(CalibrationAidTimerSuccessPage),
        nameof(MaterialOverviewPage), nameof(CalibrationAidFurtherInformationPage), nameof(CalibrationAidResultPage),
    };

    [Theory]
    [MemberData(nameof(Pages))]
    public async Task A_registered_page_opens_with_its_view_model(string page)
    {
        await OpenDiary();

        var opened = await Toolbox.Open("/NavigationPage/" + page);

        // A wrong registration would open another page under this route.
        Assert.Equal(page, opened.GetType().Name);
        Assert.NotNull(opened.BindingContext);
        // The bound view model must be the type Prism's locator names for the page type.
        Assert.Equal(Prism.Mvvm.ViewModelLocationProvider.GetViewModelType(opened.GetType()), opened.BindingContext.GetType());
        // A countdown stops as the user leaves its page.
        (opened.BindingContext as SpreaderToolbox.ViewModels.OptimizationFolder.CalibrationAidFolder.CalibrationAidTimerPageViewModel)?.OnBackButtonPressed();
    }
}
