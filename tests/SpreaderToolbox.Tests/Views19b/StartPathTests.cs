using SpreaderToolbox.Core.Constants;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Enum;
using SpreaderToolbox.Services;
using SpreaderToolbox.ViewModels;
using SpreaderToolbox.ViewModels.UserFolder;
using SpreaderToolbox.Views;
using Xamarin.Forms;

namespace SpreaderToolbox.Tests.Views19b;

/// <summary>
/// The first start: the disclaimer, then the login, which the user skips, then home.
/// </summary>
public class StartPathTests
{
    private readonly Toolbox19b toolbox = Toolbox19b.Instance;

    [Fact]
    public async Task The_disclaimer_accepted_and_the_login_skipped_lead_home_and_are_remembered()
    {
        var properties = toolbox.Resolve<IPropertyService>();
        await toolbox.App.OnMain(() => properties.StoreBoolValue(PropertyConstants.Navigation.Login, false));

        await toolbox.App.OnMain(() => toolbox.Resolve<IBasicNavigationService>().OnNavigateToAppStart());
        toolbox.Idle();
        var disclaimer = Assert.IsType<DisclaimerPageViewModel>(toolbox.Top().BindingContext);
        Assert.False(disclaimer.EnabledButton);

        toolbox.App.OnMain(() => { disclaimer.ToggleCommand.Execute(LegalTextType.TERMS); return true; });
        Assert.True(disclaimer.EnabledButton);
        await toolbox.App.OnMain(() => disclaimer.ContinueCommand.ExecuteAsync(null));
        toolbox.Idle();

        var login = Assert.IsType<LoginPageViewModel>(toolbox.Top().BindingContext);
        Assert.Equal(nameof(LoginPage), toolbox.Top().GetType().Name);
        toolbox.App.OnMain(() => { login.NavigationBarItem.TrailingCommand.Execute(null); return true; });
        // The login page looks for its promotion 200 ms after it appeared: by then none is due.
        await Task.Delay(300);
        toolbox.Idle();

        Assert.IsType<Toolbox19b.HomePageStandIn>(toolbox.Top());
        Assert.IsType<Toolbox19b.HomeStandIn>(toolbox.App.OnMain(() => Application.Current.MainPage));
        Assert.True(properties.LoadDisclaimer()?.IsShown);
        Assert.True(properties.LoadBoolValue(PropertyConstants.Navigation.Login));
    }

    [Fact]
    public async Task Whats_new_closes_with_its_OK()
    {
        var dialog = new SpreaderToolbox.ViewModels.DialogViewModels.WhatsNewDialogViewModel("What's new", toolbox.Resolve<SpreaderToolbox.Services.WhatsNew.IWhatsNewService>().GetBulletinViewModels());
        await toolbox.App.OnMain(() => toolbox.Resolve<Selviria.IoM.UIFramework.Services.IOverlayService>().ShowOverlay(dialog));
        toolbox.Idle();
        var shown = toolbox.App.OnMain(() => Application.Current.MainPage.Navigation.ModalStack.Count);

        toolbox.App.OnMain(() => { dialog.ButtonViewModel.ClickCommand.Execute(null); return true; });
        toolbox.Idle();

        Assert.Equal(shown - 1, toolbox.App.OnMain(() => Application.Current.MainPage.Navigation.ModalStack.Count));
    }
}
