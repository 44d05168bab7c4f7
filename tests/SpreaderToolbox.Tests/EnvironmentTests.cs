using SpreaderToolbox.API;

namespace SpreaderToolbox.Tests;

public class EnvironmentTests
{
    // The app keeps its preferences in its data folder (set up by the app fixture).
    private readonly ToolboxApp app = ToolboxApp.Instance;

    [Fact]
    public void The_chosen_environment_is_kept_and_read_back()
    {
        ApiStorage.SetEnvironment(SpreaderEnvironment.LOCAL);
        Assert.Equal(SpreaderEnvironment.LOCAL, ApiStorage.SelectedEnvironment);

        ApiStorage.SetEnvironment(SpreaderEnvironment.STAGING);
        Assert.Equal(SpreaderEnvironment.STAGING, ApiStorage.SelectedEnvironment);
    }
}
