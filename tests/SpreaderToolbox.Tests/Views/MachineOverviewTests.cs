using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.Views.MachineProfileFolder;
using Xamarin.Forms.Headless;

namespace SpreaderToolbox.Tests.Views;

/// <summary>
/// The machine overview: the profile a person swipes to and taps becomes the current one.
/// </summary>
public class MachineOverviewTests
{
    private readonly SharedToolbox toolbox = SharedToolbox.Instance;

    [Fact]
    public async Task The_profile_swiped_to_and_tapped_becomes_the_current_one()
    {
        var profiles = toolbox.Resolve<IMachineProfileRepository>();
        MachineProfile Profile(string name) => new()
        {
            unitType = "METRIC", workingWidths = new List<double> { 24 },
            spreader = new Spreader { machineType = "ZATS", settingsMachineType = "ZATS", name = name, discs = new() },
        };
        var first = await profiles.CreateProfile(Profile("Overview A"));
        var second = await profiles.CreateProfile(Profile("Overview B"));
        var properties = toolbox.Resolve<IPropertyService>();
        await properties.StoreProfiles(first.id);
        await toolbox.Open("/NavigationPage/" + nameof(MachineOverviewPage));
        toolbox.Until(() => Screen.Find("Overview A") != null);

        // The cards stand in the store's order: from the first one, B lies to the left.
        for (var i = 0; i < 20; i++)
            Screen.Swipe(false);
        for (var i = 0; i < 20 && Screen.Find("Overview B") == null; i++)
            Screen.Swipe(true);
        Screen.Tap("Overview B");

        toolbox.Until(() => properties.LoadProfiles() == second.id);
    }
}
