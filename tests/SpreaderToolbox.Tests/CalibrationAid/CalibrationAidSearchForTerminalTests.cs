using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.Tests.Views;
using SpreaderToolbox.ViewModels.OptimizationFolder.CalibrationAidFolder;
using Xamarin.Forms;
using Xamarin.Forms.Headless;

namespace SpreaderToolbox.Tests.CalibrationAid;

public class CalibrationAidSearchForTerminalTests
{
    [Fact]
    public async Task TheTypePickedInTheSheetIsTakenOnceTheSheetCloses()
    {
        var toolbox = FertiliserAndOptimisationPagesTests.Toolbox;
        await FertiliserAndOptimisationPagesTests.OpenDiary();
        // Clears the values of the fourth step so a terminal type left by an earlier test cannot
        // be read as the pick.
        toolbox.Resolve<ICalibrationAidService>().ClearFourthStepValues();
        var page = await toolbox.Open("/NavigationPage/CalibrationAidSearchForTerminalPage");
        var terminal = Assert.IsType<CalibrationAidSearchForTerminalPageViewModel>(page.BindingContext);

        toolbox.App.OnMain(() => { terminal.ShowTerminalOptionsCommand.Execute(null); return true; });
        // The sheet is modal; waiting for it and for idle lets it lay out before the tap.
        toolbox.Until(() => Application.Current.MainPage.Navigation.ModalStack.Count == 1);
        toolbox.Idle();
        Screen.Tap("ISOBus");
        // The type is asserted only after the sheet has closed, since that is when it is taken.
        toolbox.Until(() => Application.Current.MainPage.Navigation.ModalStack.Count == 0);

        Assert.Equal("ISOBus", terminal.TerminalType);
    }

    [Fact]
    public async Task NoTerminalLeadsToTheBucketVolumeEvenWhenTheProfileNamesATerminal()
    {
        var toolbox = FertiliserAndOptimisationPagesTests.Toolbox;
        var diary = await FertiliserAndOptimisationPagesTests.OpenDiary();
        // The profile names a terminal so the test shows that choosing no terminal still leads to
        // the bucket volume.
        diary.machineProfile.spreader.configuration.terminalType = "ISOBus";
        toolbox.Resolve<ICalibrationAidService>().ClearFourthStepValues();
        var terminal = Assert.IsType<CalibrationAidSearchForTerminalPageViewModel>((await toolbox.Open("/NavigationPage/CalibrationAidSearchForTerminalPage")).BindingContext);

        toolbox.App.OnMain(() => { terminal.NoTerminalRadioViewModel.ToggleChangedCommand.Execute(terminal.NoTerminalRadioViewModel); return true; });
        toolbox.App.OnMain(() => { terminal.ContinueButtonCommand.Execute(null); return true; });

        toolbox.Until(() => toolbox.Top() is SpreaderToolbox.Views.OptimizationFolder.CalibrationAidFolder.CalibrationAidBucketVolumePage);
    }
}
