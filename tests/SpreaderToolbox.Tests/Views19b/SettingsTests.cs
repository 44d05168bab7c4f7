using Selviria.IoM.UIFramework.ViewModels.Section;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.ViewModels.SettingsFolder;
using SpreaderToolbox.Views.SettingsFolder;
using Xamarin.Forms;

namespace SpreaderToolbox.Tests.Views19b;

/// <summary>
/// The crash report and analytics switches of the settings page are stored and read back.
/// </summary>
public class SettingsTests
{
    private readonly Toolbox19b toolbox = Toolbox19b.Instance;

    [Fact]
    public async Task Switching_crash_reports_and_analytics_stores_the_choice()
    {
        var properties = toolbox.Resolve<IPropertyService>();
        var settings = Assert.IsType<SettingsPageViewModel>((await toolbox.Open("/NavigationPage/" + nameof(SettingsPage))).BindingContext);
        var before = (settings.SendCrashReport, settings.SendAppAnalytics);
        var switches = settings.SectionItems.OfType<SectionItemCellViewModel>().Where(cell => cell.CellType == SectionCellTrailingType.SWITCH).ToList();
        Assert.Equal(2, switches.Count);

        foreach (var cell in switches)
        {
            await toolbox.App.OnMain(() => ((CommunityToolkit.Mvvm.Input.IAsyncRelayCommand)cell.SwitchCommand).ExecuteAsync(null));
        }

        Assert.Equal(!before.SendCrashReport, settings.SendCrashReport);
        Assert.Equal(!before.SendAppAnalytics, settings.SendAppAnalytics);
        Assert.Equal(settings.SendCrashReport, properties.LoadSendCrashReports());
        Assert.Equal(settings.SendAppAnalytics, properties.LoadSendAppAnalytics());
    }
}
