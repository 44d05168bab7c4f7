using System.Windows.Input;
using SpreaderToolbox.ViewModels.DiaryFolder;
using Xamarin.Forms.Headless;

namespace SpreaderToolbox.Tests.Views;

/// <summary>
/// The diary's spread-setting page, through its view model, on the ZA-TS diary of the fertiliser pages.
/// </summary>
public class DiarySpreadSettingTests
{
    private static readonly SharedToolbox Toolbox = FertiliserAndOptimisationPagesTests.Toolbox;

    private static void Run(ICommand command) => Toolbox.App.OnMain(() => { command.Execute(null); return true; });

    private static async Task<SpreadSettingPageViewModel> Open()
    {
        var page = Assert.IsType<SpreadSettingPageViewModel>((await Toolbox.Open("/NavigationPage/SpreadSettingPage")).BindingContext);
        Toolbox.Until(() => page.DataLoaded);
        return page;
    }

    [Fact]
    public async Task A_ts_spreader_marks_a_changed_switch_on_and_off_point()
    {
        var diary = await FertiliserAndOptimisationPagesTests.OpenDiary();
        (diary.initialSpreadSetting.normalSpreading.switchOnPoint, diary.initialSpreadSetting.normalSpreading.switchOffPoint) = (-5, 20);
        var page = await Open();

        Run(page.SetEditMode);
        Toolbox.App.OnMain(() => (page.SpreadSetting!.normalSpreading.switchOnPoint, page.SpreadSetting.normalSpreading.switchOffPoint) = (-10, 25));
        Run(page.SetEditMode);

        Toolbox.Until(() => page.ShowOldEntryPoint && page.ShowOldOutryPoint);
        // Saving warns that this diary holds no ARGUS values; the warning is closed, as a user would, before the next page.
        Toolbox.Until(() => HeadlessPlatform.PendingDialogs.Count > 0);
        while (HeadlessPlatform.PendingDialogs.Count > 0)
            HeadlessPlatform.Answer("accept");
    }

    [Fact]
    public async Task The_slider_keeps_its_manual_width_when_the_setting_has_none()
    {
        var diary = await FertiliserAndOptimisationPagesTests.OpenDiary();
        diary.initialSpreadSetting.manualSliderPosition = new() { sliderPos = 150, workingWidth = 24, workingSpeed = 12, applicationRate = 300 };
        var page = await Open();

        // The working width is cleared and the factor changed, as an edit leaves them.
        Toolbox.App.OnMain(() => (page.SpreadSetting!.workingWidth, page.SpreadSetting.calFactor) = (null, 1.1));
        Run(page.CalcSliderCommand);

        Assert.Equal(24, page.SpreadSetting!.manualSliderPosition.workingWidth);
    }
}
