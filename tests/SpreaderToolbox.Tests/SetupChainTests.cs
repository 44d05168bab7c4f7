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
}
