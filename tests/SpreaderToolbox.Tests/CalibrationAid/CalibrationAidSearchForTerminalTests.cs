using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.Tests.Views19a;
using SpreaderToolbox.ViewModels.OptimizationFolder.CalibrationAidFolder;
using Xamarin.Forms;
using Xamarin.Forms.Headless;

namespace SpreaderToolbox.Tests.CalibrationAid;

public class CalibrationAidSearchForTerminalTests
{
    [Fact]
    public async Task TheTypePickedInTheSheetIsTakenOnceTheSheetCloses()
    {
        var toolbox = Pages19aTests.Toolbox;
        await Pages19aTests.OpenDiary();
        toolbox.Resolve<ICalibrationAidService>().ClearFourthStepValues();
        var page = await toolbox.Open("/NavigationPage/CalibrationAidSearchForTerminalPage");
        var terminal = Assert.IsType<CalibrationAidSearchForTerminalPageViewModel>(page.BindingContext);

        toolbox.App.OnMain(() => { terminal.ShowTerminalOptionsCommand.Execute(null); return true; });
        toolbox.Until(() => Application.Current.MainPage.Navigation.ModalStack.Count == 1);
        toolbox.Idle();
        Screen.Tap("ISOBus");
        toolbox.Until(() => Application.Current.MainPage.Navigation.ModalStack.Count == 0);

        Assert.Equal("ISOBus", terminal.TerminalType);
    }
}
