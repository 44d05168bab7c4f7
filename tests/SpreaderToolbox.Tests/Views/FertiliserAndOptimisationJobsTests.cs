using System.Windows.Input;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.DependencyServices.StateServiceInterface;
using SpreaderToolbox.Services.EasyMix;
using SpreaderToolbox.Synchronization.Data;
using SpreaderToolbox.Synchronization.Models;
using SpreaderToolbox.ViewModels.MaterialFolder;
using SpreaderToolbox.ViewModels.OptimizationFolder;
using SpreaderToolbox.ViewModels.OptimizationFolder.CalibrationAidFolder;
using SpreaderToolbox.Views.MaterialFolder;
using SpreaderToolbox.Views.OptimizationFolder;
using SpreaderToolbox.Views.OptimizationFolder.CalibrationAidFolder;

namespace SpreaderToolbox.Tests.Views;

/// <summary>
/// The jobs of the fertiliser and optimisation pages, through their view models.
/// </summary>
public class FertiliserAndOptimisationJobsTests
{
    /// <summary>
    /// This is the same field the page tests use, so both classes act on one app and one database.
    /// </summary>
    private static readonly SharedToolbox Toolbox = FertiliserAndOptimisationPagesTests.Toolbox;

    /// <summary>
    /// The command runs on the main thread, as a tap would. The true only gives OnMain a value to
    /// return.
    /// </summary>
    private static void Run(ICommand command, object? parameter = null) => Toolbox.App.OnMain(() => { command.Execute(parameter); return true; });

    /// <summary>Enters the amounts weighed in the four trays, as the tray test page takes them.</summary>
    private static void Weigh(TrichterPageViewModel tray, double first, double second, double third, double fourth) => Toolbox.App.OnMain(() =>
    {
        (tray.wert1, tray.wert2, tray.wert3, tray.wert4) = (first, second, third, fourth);
        return true;
    });

    [Fact]
    public async Task A_fertiliser_search_finds_a_seeded_material_and_stars_it()
    {
        await FertiliserAndOptimisationPagesTests.OpenDiary();
        // Favourites other tests left (the EasyMix test's blend takes over KAS's) would change what the star saves.
        await Toolbox.Resolve<IMaterialFavoriteService>().RemoveAll();

        var search = Assert.IsType<SearchPageViewModel>((await Toolbox.Open("/NavigationPage/" + nameof(SearchPage))).BindingContext);
        // These are the two materials OpenDiary seeds. Waiting for both means the list has loaded
        // before the filter is set.
        Toolbox.Until(() => search.Materials.Count == 2);
        Toolbox.App.OnMain(() => search.filterElement.searchName = "KAS");
        // The test waits for KAS 27 at the top instead of reading the filtered list at once.
        Toolbox.Until(() => search.Materials.Count > 0 && search.Materials[0].appFilterElement.name == "KAS 27");

        Run(search.itemTappedCommand, search.Materials[0]);
        Toolbox.Until(() => search.MaterialOptionViewViewModel.MaterialChooserIsVisible);
        Run(search.MaterialOptionViewViewModel.StarTapCommand);

        var favorites = Toolbox.Resolve<IMaterialFavoriteService>();
        // Task.Run waits for the query away from the current context inside the synchronous
        // condition. ZATS is the machine type of the diary's spreader.
        Toolbox.Until(() => Task.Run(() => favorites.GetAllMaterialFavoritesByMachineType("ZATS")).Result.Any(f => f.id == "kas" && f.hasStar == true));
    }

    [Fact]
    public async Task EasyMix_mixes_two_materials_into_a_favourite()
    {
        await FertiliserAndOptimisationPagesTests.OpenDiary();
        var state = Toolbox.Resolve<IDiaryStateService>();
        // The two materials are put into the EasyMix state, as choosing them on the material pages
        // would.
        state.AddEasyMixItem(FertiliserAndOptimisationPagesTests.Material("KAS 27", "kas"));
        state.AddEasyMixItem(FertiliserAndOptimisationPagesTests.Material("Kornkali", "kali"));

        var mix = Assert.IsType<EasyMixPageViewModel>((await Toolbox.Open("/NavigationPage/" + nameof(EasyMixPage))).BindingContext);
        Toolbox.App.OnMain(() =>
        {
            mix.MixName = "KAS + Kali";
            mix.Materials[0].Amount = 3;
            mix.Materials[1].Amount = 1;
            return true;
        });
        // Amounts 3 and 1 make shares of 3/4 and 1/4, which is 75 and 25 per cent.
        Assert.Equal(new double?[] { 75, 25 }, mix.Materials.Select(m => m.PercentageOverall));
        Run(mix.SaveCommand);

        var favorites = Toolbox.Resolve<IMaterialFavoriteService>();
        Toolbox.Until(() => Task.Run(favorites.GetAllMaterialFavorites).Result.Any(f => f.appFilterElement.name == "KAS + Kali"));
        var blend = favorites.GetAllMaterialFavorites().Result.Single(f => f.appFilterElement.name == "KAS + Kali").appFilterElement;
        // The blend keeps each component's name and the amount entered, not its share.
        Assert.Equal(new (string, double?)[] { ("KAS 27", 3.0), ("Kornkali", 1.0) }, blend.appFilterMixComponents.Select(c => (c.name, c.Amount)).ToArray());
    }

    [Fact]
    public async Task The_tray_test_optimises_the_setting_from_uneven_trays()
    {
        await FertiliserAndOptimisationPagesTests.OpenDiary();
        var tray = Assert.IsType<TrichterPageViewModel>((await Toolbox.Open("/NavigationPage/" + nameof(TrichterPage))).BindingContext);
        // The values are copied, not the setting: the comparison below reads the same
        // SpreadSetting after weighing.
        var before = (tray.SpreadSetting!.normalSpreading.dropPoint, tray.SpreadSetting.normalSpreading.discSpeed);

        // The trays are heavy at one end and light at the other. Setting the weights alone
        // recomputes the result, because no command is run.
        Weigh(tray, 10, 8, 5, 2);

        Assert.True(tray.Vk > 0.08);
        Assert.NotEqual(before, (tray.SpreadSetting.normalSpreading.dropPoint, tray.SpreadSetting.normalSpreading.discSpeed));
    }

    [Fact]
    public async Task A_tray_quotient_below_the_table_takes_the_correction_at_its_end()
    {
        var diary = await FertiliserAndOptimisationPagesTests.OpenDiary();
        // These starting values make the end-of-table correction land on known numbers.
        diary.initialSpreadSetting.normalSpreading.dropPoint = 30;
        diary.initialSpreadSetting.normalSpreading.argusAngle = 300;
        var tray = Assert.IsType<TrichterPageViewModel>((await Toolbox.Open("/NavigationPage/" + nameof(TrichterPage))).BindingContext);

        // Outer trays light, inner heavy: quotient (1.2 + 0.8) / (4.5 + 13.5) = 0.11, below the table's 0.2: its end's -25 steps.
        Weigh(tray, 1, 1, 9, 9);

        // The drop point of 30 minus 25 steps gives 5, and the disc speed stays at the diary's
        // 900.
        Assert.Equal((5, 120, 900), (tray.SpreadSetting!.normalSpreading.dropPoint, tray.SpreadSetting.normalSpreading.argusAngle, tray.SpreadSetting.normalSpreading.discSpeed));
    }

    [Fact]
    public async Task The_calibration_aid_computes_a_factor_from_the_weighed_amount()
    {
        await FertiliserAndOptimisationPagesTests.OpenDiary();
        var aid = Toolbox.Resolve<ICalibrationAidService>();
        // Rate 300 and speed 12 match the diary. There is no slider opening, and 1.0 is the factor
        // the result starts from.
        aid.SaveFurtherInformation(300, 12, null, 1.0);
        aid.SaveOpeningVersion(true);
        await Toolbox.Open("/NavigationPage/" + nameof(CalibrationAidBucketVolumePage));
        // The timer page reads the time to run for; its countdown stops as the user leaves it.
        ((CalibrationAidTimerPageViewModel)(await Toolbox.Open("/NavigationPage/" + nameof(CalibrationAidTimerPage))).BindingContext).OnBackButtonPressed();

        var success = Assert.IsType<CalibrationAidTimerSuccessPageViewModel>((await Toolbox.Open("/NavigationPage/" + nameof(CalibrationAidTimerSuccessPage))).BindingContext);
        Run(success.ShowBottomSheetCommand);
        // The bottom sheet's view model type is not referenced here, so it is found by its
        // WeightViewModel property and read by reflection.
        Toolbox.Until(() => Xamarin.Forms.Application.Current.MainPage.Navigation.ModalStack.LastOrDefault()?.BindingContext?.GetType().GetProperty("WeightViewModel") != null);
        var sheet = Toolbox.App.OnMain(() => Xamarin.Forms.Application.Current.MainPage.Navigation.ModalStack.Last().BindingContext);
        var weight = (Selviria.IoM.UIFramework.ViewModels.ITextFieldViewModel)sheet.GetType().GetProperty("WeightViewModel")!.GetValue(sheet)!;
        var expected = double.Parse(((Selviria.IoM.UIFramework.ViewModels.ITextFieldViewModel)sheet.GetType().GetProperty("ExpectedWeightViewModel")!.GetValue(sheet)!).Text);
        // TextChangedCommand is run after the text is set, as typing would run it.
        Toolbox.App.OnMain(() => { weight.Text = (expected * 1.25).ToString(); weight.TextChangedCommand.Execute(null); return true; });
        Run((ICommand)sheet.GetType().GetProperty("AddButtonCommand")!.GetValue(sheet)!);

        // A quarter more than expected moves the factor halfway: 1.125.
        Toolbox.Until(() => aid.GetCalibrationFactor() != 1.0);
        Assert.True(expected > 0);
        Assert.Equal(1.125, aid.GetCalibrationFactor()!.Value, 3);
    }

    [Fact]
    public async Task Show_spread_operation_after_the_calibration_aid_shows_its_new_factor()
    {
        await FertiliserAndOptimisationPagesTests.OpenDiary();
        var aid = Toolbox.Resolve<ICalibrationAidService>();
        // The operation selection hands the aid a fresh copy of the diary; the result adds the new entry to it.
        aid.SaveDiary(FertiliserAndOptimisationPagesTests.Diary());
        // This factor differs from the diary's 1.0, so the page must show the aid's value and not
        // the stored one.
        aid.SetCalibrationFactor(1.09);
        // This flag must be set for the diary and aid pages to be reached.
        await Toolbox.App.OnMain(() => Toolbox.Resolve<SpreaderToolbox.Core.Services.IPropertyService>().StoreBoolValue("feature_hiding_unlocked", true));
        var result = Assert.IsType<CalibrationAidResultPageViewModel>((await Toolbox.Open("/NavigationPage/" + nameof(CalibrationAidResultPage))).BindingContext);

        Run(result.ShowSpreadSettingsCommand);

        // DataLoaded is awaited before the setting is read.
        Toolbox.Until(() => Toolbox.Top().BindingContext is SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel { DataLoaded: true });
        Assert.Equal(1.09, ((SpreaderToolbox.ViewModels.DiaryFolder.SpreadSettingPageViewModel)Toolbox.Top().BindingContext).SpreadSetting!.calFactor);
    }

    [Fact]
    public async Task The_calibration_aid_opens_from_optimise_through_its_dialog_and_intro_on_the_chosen_diary()
    {
        var diary = await FertiliserAndOptimisationPagesTests.OpenDiary();
        // The profile and diary are stored so that the optimise list offers this diary.
        await Toolbox.Resolve<IMachineProfileRepository>().InsertProfile(diary.machineProfile);
        Toolbox.Resolve<IDiaryService>().CreateDiary(diary);
        var preferences = Toolbox.Resolve<Xamarin.Essentials.Interfaces.IPreferences>();
        // These are cleared so the intro slider and the info dialog show even if an earlier test
        // dismissed them.
        preferences.Remove("feature_slider_calibration_aid_shown");
        preferences.Remove("PREF_KEYS_DONT_SHOW_AGAIN_CALIBRATION_AID_INFO_DIALOG");
        await Toolbox.App.OnMain(() => Toolbox.Resolve<SpreaderToolbox.Core.Services.IPropertyService>().StoreBoolValue("feature_hiding_unlocked", true));
        // The top page is read on the main thread each time, because each step below changes it.
        Xamarin.Forms.Page Shown() => Toolbox.App.OnMain(() => Xamarin.Forms.Headless.Screen.TopPage);

        var optimise = Assert.IsType<ChooseOptimizationPageViewModel>((await Toolbox.Open("/" + nameof(ChooseOptimizationPage))).BindingContext);
        Toolbox.Until(() => optimise.DiaryItems.Any(d => d.DiaryId == diary.id));
        // The diary is selected by its position in DiaryItems.
        Toolbox.App.OnMain(() => optimise.CurrentIndex = optimise.DiaryItems.ToList().FindIndex(d => d.DiaryId == diary.id));
        Run(optimise.ShowDialogCommand);
        Toolbox.Until(() => Shown().BindingContext is Selviria.IoM.UIFramework.ViewModels.Overlays.DefaultDialogViewModel);
        Run(((Selviria.IoM.UIFramework.ViewModels.Overlays.DefaultDialogViewModel)Shown().BindingContext).PrimaryButtonCommand);

        // OK closes the dialog on the intro slider, whose button leads to the first page.
        Toolbox.Until(() => Shown() is SpreaderToolbox.CalibrationAid.Views.Pages.CalibrationAidFeatureSliderPage { BindingContext: SpreaderToolbox.CalibrationAid.ViewModels.Pages.CalibrationAidFeatureSliderViewModel { Items.Count: > 0 } });
        // The last slide holds the button that leaves the slider.
        Run(((SpreaderToolbox.CalibrationAid.ViewModels.Pages.CalibrationAidFeatureSliderViewModel)Shown().BindingContext).Items[^1].ButtonCommand);
        Toolbox.Until(() => Shown() is CalibrationAidOperationSelectionPage);

        // The page has the machine profile (Optimise, left, no longer holds it) and offers the diary chosen there.
        var selection = (CalibrationAidOperationSelectionPageViewModel)Shown().BindingContext;
        // The test waits for loading to end and this diary to be the selected one. SingleOrDefault
        // gives null when none is selected and throws if more are.
        Toolbox.Until(() => !selection.IsLoading && selection.DiaryItems?.SingleOrDefault(d => d.IsSelected)?.DiaryId == diary.id);
        Run(selection.NextButtonCommand);
        Toolbox.Until(() => Shown() is CalibrationAidFurtherInformationPage);
    }

    [Fact]
    public async Task A_diary_computes_and_saves_its_spread_setting()
    {
        // The diary's machine profile is stored, as the profile wizard stores it.
        await Toolbox.Resolve<IMachineProfileRepository>().InsertProfile((await FertiliserAndOptimisationPagesTests.OpenDiary()).machineProfile);
        var state = Toolbox.Resolve<IDiaryStateService>();
        var page = Assert.IsType<SpreaderToolbox.ViewModels.DiaryFolder.DiaryPageViewModel>((await Toolbox.Open("/NavigationPage/DiaryPage")).BindingContext);

        // A new diary of a single fertiliser, on a disc the throwing tables know.
        state.diaryState.diary.id = null;
        state.ClearEasymixState();
        Toolbox.App.OnMain(() => state.diaryState.disc = new Selviria.SelmeRo.CommonTypes.Public.Stammdaten.Disc { type = "VG8", name = "VG8" });
        // The diary pages are open to a user who logged in.
        await Toolbox.App.OnMain(() => Toolbox.Resolve<SpreaderToolbox.Core.Services.IPropertyService>().StoreBoolValue("feature_hiding_unlocked", true));
        Run(page.saveDiary);
        // The page is matched by type name. The save moves on to it once the setting is computed.
        Toolbox.Until(() => Toolbox.Top().GetType().Name == "SpreadSettingPage");
        var saved = Toolbox.Resolve<IDiaryService>().GetDiaries().Single(d => d.id == state.diaryState.diary.id);
        // The name is the one the Diary() helper sets.
        Assert.Equal("Wheat", saved.name);
        Assert.NotNull(saved.initialSpreadSetting?.normalSpreading);
    }

    [Fact]
    public async Task The_calibration_aid_asks_for_further_information_on_a_diary_with_no_calibration_factor()
    {
        // A diary whose setting holds no factor and no slider opening.
        var diary = await FertiliserAndOptimisationPagesTests.OpenDiary();
        diary.initialSpreadSetting.calFactor = null;
        diary.initialSpreadSetting.manualSliderPosition.sliderPos = null;
        diary.machineProfile.spreader.configuration.electronicSliderControl = false;
        // Values earlier tests saved in the shared aid service would otherwise fill these fields.
        Toolbox.Resolve<ICalibrationAidService>().ClearSecondStepValues();

        var information = Assert.IsType<CalibrationAidFurtherInformationPageViewModel>((await Toolbox.Open("/NavigationPage/" + nameof(CalibrationAidFurtherInformationPage))).BindingContext);

        Assert.Null(information.CalibrationFactorValue);
        Assert.Null(information.SlideOpeningValue);
    }

    [Fact]
    public async Task The_calibration_aid_result_joins_a_diary_with_no_test_list()
    {
        // A diary as fetched without its history: it has no test list yet.
        var diary = await FertiliserAndOptimisationPagesTests.OpenDiary();
        // The list is null, not empty, so the result page has to create it before adding its
        // entry.
        diary.mobileTestKitTests = null;
        diary.machineProfile.spreader.configuration.electronicSliderControl = false;
        // The third value, 140.5, is the slider opening the new entry carries.
        Toolbox.Resolve<ICalibrationAidService>().SaveFurtherInformation(300, 12, 140.5, null);

        await Toolbox.Open("/NavigationPage/" + nameof(CalibrationAidResultPage));

        // The aid holds this same diary object from OpenDiary, so the entry appears on it here.
        Toolbox.Until(() => diary.mobileTestKitTests?.Count == 1);
        Assert.Equal(140.5, diary.mobileTestKitTests![0].SpreadSetting.manualSliderPosition.sliderPos);
    }
}
