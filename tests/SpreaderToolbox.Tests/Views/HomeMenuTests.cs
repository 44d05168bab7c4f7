using Prism.Navigation;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.ViewModels;

namespace SpreaderToolbox.Tests.Views;

/// <summary>
/// The side menu of home (CustomMasterDetailPage), as its view model builds it on navigation.
/// </summary>
public class HomeMenuTests
{
    private readonly SharedToolbox toolbox = SharedToolbox.Instance;

    [Fact]
    public void Navigations_while_the_menu_is_built_list_each_item_once()
    {
        // A diary in history: the menu waits for its fertiliser's image while it is built.
        var diary = FertiliserAndOptimisationPagesTests.Diary();
        diary.materialFavorite.appFilterElement.imageName = "menu";
        toolbox.Resolve<IDiaryService>().CreateDiary(diary);
        var home = toolbox.Resolve<CustomMasterDetailPageViewModel>();

        toolbox.App.OnMain(() => { for (var i = 0; i < 3; i++) home.OnNavigatedTo(new NavigationParameters()); return true; });
        toolbox.Until(() => home.MenuItems?.Any(item => item.Id == 3) == true);
        toolbox.Idle();

        Assert.Equal(home.MenuItems.Select(item => item.Id).Distinct(), home.MenuItems.Select(item => item.Id));
    }
}
