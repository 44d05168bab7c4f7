using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.UserDependencies;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.DependencyServices.StateServiceInterface;
using SpreaderToolbox.Models.UI.DisplayElements;
using SpreaderToolbox.ViewModels.DiaryFolder;
using SpreaderToolbox.Views.DiaryFolder;
using Xamarin.Forms;

namespace SpreaderToolbox.Tests.Views19b;

/// <summary>
/// A new diary: fertiliser, disc, working width, rate and speed are entered on the diary page; saving
/// computes its spread setting and stores the diary.
/// </summary>
public class DiaryTests
{
    private readonly Toolbox19b toolbox = Toolbox19b.Instance;

    public DiaryTests()
    {
        toolbox.Register<NavigationPage>();
        toolbox.Register<DiaryPage>();
    }

    [Fact]
    public async Task Saving_a_diary_computes_its_spread_setting_and_stores_it()
    {
        var state = toolbox.Resolve<IDiaryStateService>();
        state.CleanDiaryState();
        await toolbox.App.OnMain(() => state.InitializeDiaryState());
        state.diaryState.profile = await toolbox.Resolve<IMachineProfileRepository>().CreateProfile(PagesOpenTests.Profile());
        state.diaryState.materialFavorite = new MaterialFavorite
        {
            appFilterElement = new AppFilterElement { name = "KAS", acWinkel50 = 30, kdMittel = 3.0, weight1L = 1.0, massAma = 100, calFactor = 1.0 }
        };
        state.diaryState.disc = new Disc { type = "VG8", name = "VG8" };
        state.diaryState.WorkingWidthElement = new DoubleDisplayElement { Value = 24 };
        state.diaryState.spreadValue = 300;
        state.diaryState.speed = 12;

        var diaryPage = Assert.IsType<DiaryPageViewModel>((await toolbox.Open("/NavigationPage/" + nameof(DiaryPage))).BindingContext);
        toolbox.App.OnMain(() => { diaryPage.saveDiary.Execute(null); return true; });
        toolbox.Idle();

        var diary = state.diaryState.diary;
        Assert.Equal(24, diary.initialSpreadSetting.workingWidth);
        Assert.InRange(diary.initialSpreadSetting.normalSpreading.discSpeed!.Value, 1, 1200);
        Assert.Equal(300, diary.spreadVolumne);
        Assert.False(string.IsNullOrEmpty(diary.id));
        Assert.Contains(toolbox.Resolve<IDiaryService>().GetDiaries(), stored => stored.id == diary.id);
    }
}
