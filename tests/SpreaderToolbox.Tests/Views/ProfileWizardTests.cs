using Selviria.IoM.UIFramework.ViewModels.CheckboxAndRadio;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.Services.MachineProfileCreation;
using SpreaderToolbox.ViewModels.MachineProfileFolder;
using SpreaderToolbox.Views.MachineProfileFolder;
using Xamarin.Forms;

namespace SpreaderToolbox.Tests.Views;

/// <summary>
/// The machine profile wizard from the working width on: a width is chosen, no border-spreading
/// system (step four), no feature; the profile is created and stored.
/// </summary>
public class ProfileWizardTests
{
    private readonly SharedToolbox toolbox = SharedToolbox.Instance;

    [Fact]
    public async Task The_wizard_creates_a_profile_with_the_chosen_working_width()
    {
        var stateMachine = toolbox.Resolve<ICurrentMachineProfileStateMachine>();
        // This clears a profile another test left in the shared state machine.
        stateMachine.Clear();
        // Steps one and two (machine type and discs) come from the server; their result is set.
        stateMachine.NextStep(profile =>
        {
            profile.unitType = "METRIC";
            profile.spreader.machineType = "ZA-TS";
            profile.spreader.name = "Wizard spreader";
            profile.spreader.discs = new List<Disc> { new() { name = "TS 20", workingWidths = new List<double> { 18, 24 }, workingWidthsFoot = new List<double> { 60, 80 }, identicalDiscs = new() } };
        });
        // Called without a change, NextStep returns the route of the next page, here the working
        // width page.
        var route = stateMachine.NextStep();

        await toolbox.Open("/NavigationPage/" + route);
        var widths = Assert.IsType<MachineProfileWorkingWidthPageViewModel>(toolbox.Top().BindingContext);
        // No width is ticked yet, so Next is off.
        Assert.False(widths.IsNextButtonEnabled);
        var width24 = widths.Items.OfType<ICheckboxViewModel>().Single(item => item.Title == "24 m");
        // The item is passed as the command's own parameter.
        toolbox.App.OnMain(() => { width24.ToggledCommand.Execute(width24); return true; });
        Assert.True(widths.IsNextButtonEnabled);

        toolbox.App.OnMain(() => { widths.NextButtonCommand.Execute(null); return true; });
        toolbox.Until(() => toolbox.Top().BindingContext is MachineProfileBoundarySpreadSystemViewModel);
        var boundary = Assert.IsType<MachineProfileBoundarySpreadSystemViewModel>(toolbox.Top().BindingContext);
        // Choosing no system is allowed, so Next is on straight away.
        Assert.True(boundary.IsNextButtonEnabled);

        toolbox.App.OnMain(() => { boundary.NextButtonCommand.Execute(null); return true; });
        toolbox.Until(() => toolbox.Top().BindingContext is MachineProfileFeaturesPageViewModel);
        var features = Assert.IsType<MachineProfileFeaturesPageViewModel>(toolbox.Top().BindingContext);

        toolbox.App.OnMain(() => { features.NextButtonCommand.Execute(null); return true; });

        toolbox.Until(() => toolbox.Top() is SharedToolbox.HomePageStandIn);
        var stored = (await toolbox.Resolve<IMachineProfileRepository>().GetMachineProfiles()).Single(p => p.spreader?.name == "Wizard spreader");
        // Only 24 m is stored, since the disc's 18 m was offered but not ticked.
        Assert.Equal(new List<double> { 24 }, stored.workingWidths);
    }

    [Fact]
    public async Task A_custom_working_width_keeps_the_widths_ticked_before()
    {
        var stateMachine = toolbox.Resolve<ICurrentMachineProfileStateMachine>();
        stateMachine.Clear();
        stateMachine.NextStep(profile =>
        {
            profile.unitType = "METRIC";
            profile.spreader.machineType = "ZA-TS";
            profile.spreader.name = "Custom width spreader";
            profile.spreader.discs = new List<Disc> { new() { name = "TS 20", workingWidths = new List<double> { 18, 24, 36 }, workingWidthsFoot = new List<double> { 60, 80, 120 }, identicalDiscs = new() } };
        });
        await toolbox.Open("/NavigationPage/" + stateMachine.NextStep());
        var widths = Assert.IsType<MachineProfileWorkingWidthPageViewModel>(toolbox.Top().BindingContext);
        var width18 = widths.Items.OfType<ICheckboxViewModel>().Single(item => item.Title == "18 m");
        toolbox.App.OnMain(() => { width18.ToggledCommand.Execute(width18); return true; });

        toolbox.App.OnMain(() =>
        {
            // The custom field takes 30, and completing it adds 30 m as a ticked item.
            widths.CustomWidthButtonCommand.Execute(null);
            widths.WorkingWidthViewModel.Text = "30";
            widths.WorkingWidthViewModel.TextCompletedCommand.Execute(null);
            return true;
        });

        // The 18 m ticked before the custom entry stays ticked beside 30 m.
        Assert.Equal(new[] { "18 m", "30 m" }, widths.Items.OfType<ICheckboxViewModel>().Where(item => item.IsSelected).Select(item => item.Title));
    }
}
