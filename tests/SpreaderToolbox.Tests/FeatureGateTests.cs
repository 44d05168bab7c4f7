using Prism.Ioc;
using SpreaderToolbox.Attributes;
using SpreaderToolbox.Core.Models.Features;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Services.Features;
using SpreaderToolbox.ViewModels.DialogViewModels;
using Xamarin.Forms;

namespace SpreaderToolbox.Tests;

/// <summary>
/// The gate is looked up by page name, so these pages exist only to carry a feature attribute.
/// </summary>
[Feature(FeatureType.Diary)]
public class GatedDiaryPage : ContentPage
{
}

[Feature(FeatureType.Bluetooth)]
public class GatedBluetoothPage : ContentPage
{
}

public class FeatureGateTests
{
    private readonly ToolboxApp app = ToolboxApp.Instance;

    private IFeatureService Features => app.Container.Resolve<IFeatureService>();

    private object TopOverlay() => app.OnMain(() => app.MainPage.Navigation.ModalStack.LastOrDefault()?.BindingContext);

    [Fact]
    public async Task A_feature_that_needs_login_is_hidden_until_a_login_unlocks_it()
    {
        var properties = app.Container.Resolve<IPropertyService>();
        await app.OnMain(() => properties.StoreBoolValue("feature_hiding_unlocked", false));

        // True means a dialog was shown instead of the page; with feature hiding locked it is the
        // hiding dialog.
        Assert.True(await app.OnMain(() => Features.ShowFeatureHidingIfRequired(nameof(GatedDiaryPage))));
        Assert.IsType<FeatureHidingDialogViewModel>(TopOverlay());

        await app.OnMain(() => properties.StoreBoolValue("feature_hiding_unlocked", true));
        Assert.False(await Features.ShowFeatureHidingIfRequired(nameof(GatedDiaryPage)));
        Assert.False(await Features.ShowFeatureHidingIfRequired("SettingsPage"));
    }

    [Fact]
    public async Task Bluetooth_on_a_device_without_it_shows_the_not_supported_dialog()
    {
        // This gate shows its own dialog rather than the login hiding dialog.
        Assert.True(await app.OnMain(() => Features.ShowFeatureHidingIfRequired(nameof(GatedBluetoothPage))));
        Assert.IsType<BluetoothNotSupportedDialogViewModel>(TopOverlay());
    }
}
