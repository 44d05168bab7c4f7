using Prism.Ioc;
using SpreaderToolbox.CalibrationAid.Services;
using SpreaderToolbox.CalibrationAid.ViewModels.Pages;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Tests;
using SpreaderToolbox.Views.OptimizationFolder.CalibrationAidFolder;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Headless;

namespace SpreaderToolbox.CalibrationAid.Tests;

public class CalibrationAidNavigationServiceTests
{
    private readonly ToolboxApp app = ToolboxApp.Instance;

    [Fact]
    public async Task FirstUseShowsTheSliderLeadingToTheFirstPageThenTheFirstPageOpens()
    {
        // The calibration aid works on the diary open at the time.
        await SpreaderToolbox.Tests.Views.FertiliserAndOptimisationPagesTests.OpenDiary();
        // Without this preference the navigation takes the first-use path through the feature
        // slider.
        app.Container.Resolve<IPreferences>().Remove("feature_slider_calibration_aid_shown");
        // Unlocked feature hiding keeps the login gate out of the navigation.
        await app.OnMain(() => app.Container.Resolve<IPropertyService>().StoreBoolValue("feature_hiding_unlocked", true));
        var service = app.Container.Resolve<ICalibrationAidNavigationService>();

        await app.OnMain(service.GoToCalibrationAid);
        var slider = Assert.IsType<CalibrationAidFeatureSliderViewModel>(Screen.TopPage.BindingContext);
        await app.OnMain(() => slider.Init());
        // The command navigates without a task to await, so the test waits a fixed 100 ms for the
        // page to open.
        app.OnMain(() => { slider.Items[^1].ButtonCommand.Execute(null); return true; });
        await Task.Delay(100);
        var first = Assert.IsType<CalibrationAidOperationSelectionPage>(Screen.TopPage);

        // Once the slider has been shown, a second call goes straight to the selection page, which
        // is a new page each time.
        await app.OnMain(service.GoToCalibrationAid);
        Assert.NotSame(first, Assert.IsType<CalibrationAidOperationSelectionPage>(Screen.TopPage));
    }
}
