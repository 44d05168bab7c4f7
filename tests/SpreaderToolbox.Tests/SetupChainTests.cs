using AutoMapper;
using Prism.Ioc;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.Models.DiaryModels;
using SpreaderToolbox.Models.Intern.EnhancedCommonTypes;
using SpreaderToolbox.Synchronization.Data;
using SpreaderToolbox.Synchronization.Models;
using SpreaderToolbox.ViewModels;

namespace SpreaderToolbox.Tests;

public class SetupChainTests
{
    private readonly ToolboxApp app = ToolboxApp.Instance;

    [Fact]
    public void The_app_registers_and_resolves_every_service_and_shows_the_disclaimer_on_first_start()
    {
        Assert.Empty(app.Unresolved);
        Assert.IsType<DisclaimerPageViewModel>(app.FirstPage.BindingContext);
    }

    /// <summary>
    /// There is no assertion, so the test passes as long as handling the link throws nothing.
    /// </summary>
    [Fact]
    public void A_data_sheet_link_whose_query_is_shorter_than_a_key_is_ignored()
    {
        // The handler is async void: an exception it throws would reach this test's context.
        app.SendOnAppLinkRequestReceived(new Uri("https://www.datasheet-link.example/?datasheet"));
    }

    [Fact]
    public void A_diary_without_a_machine_profile_or_spreader_maps_without_an_ArgusXT_flag()
    {
        var mapper = app.Container.Resolve<IMapper>();
        // Both null and an empty profile are covered, and neither has a spreader to take the flag
        // from.
        foreach (var profile in new[] { null, new MachineProfile() })
        {
            var diary = new Diary { guid = "diary", machineProfile = profile, initialSpreadSetting = new SpreadSetting() };
            Assert.Null(mapper.Map<DiaryModel>(diary).IsArgusXtActivated);
        }
    }

    [Fact]
    public async Task A_forced_machine_type_refresh_that_cannot_reach_the_server_keeps_the_stored_type()
    {
        // The Basic collection for machine type sets is opened first so the insert below has a
        // store to write to.
        app.Container.Resolve<IDatabaseRegistry>().GetOrOpenCollection<MachineTypeSetEnhanced>(ContentGroup.Basic);
        var machineTypes = app.Container.Resolve<IMachineTypeModelService>();
        await machineTypes.InsertMachineTypeSet(new MachineTypeSetEnhanced { machineType = new MachineType { type = "ZA-OFFLINE" } }, true);

        // The forced sync has no server to reach, so the stored set must still come back. The
        // plain call after it reads the same set without syncing.
        Assert.NotNull(await machineTypes.GetMachineTypeSet("ZA-OFFLINE", forceSync: true));
        Assert.NotNull(await machineTypes.GetMachineTypeSet("ZA-OFFLINE"));
    }
}
