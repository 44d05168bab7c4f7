using SpreaderToolbox.Core.Constants;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Enum;
using SpreaderToolbox.Services;
using SpreaderToolbox.ViewModels;
using SpreaderToolbox.ViewModels.UserFolder;
using SpreaderToolbox.Views;
using Xamarin.Forms;

namespace SpreaderToolbox.Tests.Views;

/// <summary>
/// The first start: the disclaimer, then the login, which the user skips, then home.
/// </summary>
public class StartPathTests
{
    private readonly SharedToolbox toolbox = SharedToolbox.Instance;

    [Fact]
    public async Task The_disclaimer_accepted_and_the_login_skipped_lead_home_and_are_remembered()
    {
        var properties = toolbox.Resolve<IPropertyService>();
        // Clearing the stored login flag makes the app start show the login page again, whatever
        // an earlier test stored.
        await toolbox.App.OnMain(() => properties.StoreBoolValue(PropertyConstants.Navigation.Login, false));

        await toolbox.App.OnMain(() => toolbox.Resolve<IBasicNavigationService>().OnNavigateToAppStart());
        toolbox.Until(() => toolbox.Top().BindingContext is DisclaimerPageViewModel);
        var disclaimer = Assert.IsType<DisclaimerPageViewModel>(toolbox.Top().BindingContext);
        // Continue stays disabled until the terms are accepted.
        Assert.False(disclaimer.EnabledButton);

        // Toggling the terms alone is enough to enable Continue.
        toolbox.App.OnMain(() => { disclaimer.ToggleCommand.Execute(LegalTextType.TERMS); return true; });
        Assert.True(disclaimer.EnabledButton);
        await toolbox.App.OnMain(() => disclaimer.ContinueCommand.ExecuteAsync(null));
        toolbox.Until(() => toolbox.Top().BindingContext is LoginPageViewModel);

        var login = Assert.IsType<LoginPageViewModel>(toolbox.Top().BindingContext);
        // The page type is checked as well as its view model, so a different page bound to the
        // same view model fails.
        Assert.Equal(nameof(LoginPage), toolbox.Top().GetType().Name);
        // The trailing bar item skips the login.
        toolbox.App.OnMain(() => { login.NavigationBarItem.TrailingCommand.Execute(null); return true; });
        // The login page looks for its promotion 200 ms after it appeared: by then none is due.
        await Task.Delay(300);
        toolbox.Until(() => toolbox.Top() is SharedToolbox.HomePageStandIn);

        Assert.IsType<SharedToolbox.HomePageStandIn>(toolbox.Top());
        // Skipping also replaces the application's main page with the home root, not just the top
        // page.
        Assert.IsType<SharedToolbox.HomeStandIn>(toolbox.App.OnMain(() => Application.Current.MainPage));
        Assert.True(properties.LoadDisclaimer()?.IsShown);
        Assert.True(properties.LoadBoolValue(PropertyConstants.Navigation.Login));
    }

    [Fact]
    public async Task Whats_new_closes_with_its_OK()
    {
        var dialog = new SpreaderToolbox.ViewModels.DialogViewModels.WhatsNewDialogViewModel("What's new", toolbox.Resolve<SpreaderToolbox.Services.WhatsNew.IWhatsNewService>().GetBulletinViewModels());
        // Modals already open are counted first, so only the dialog's own push and pop are
        // checked.
        var before = toolbox.App.OnMain(() => Application.Current.MainPage.Navigation.ModalStack.Count);
        await toolbox.App.OnMain(() => toolbox.Resolve<Selviria.IoM.UIFramework.Services.IOverlayService>().ShowOverlay(dialog));
        // Showing the overlay adds exactly one modal page.
        toolbox.Until(() => Application.Current.MainPage.Navigation.ModalStack.Count == before + 1);

        // A tap while the dialog still fades in is ignored, as on a phone: OK is tapped until the dialog has closed.
        toolbox.Until(() =>
        {
            dialog.ButtonViewModel.ClickCommand.Execute(null);
            return Application.Current.MainPage.Navigation.ModalStack.Count == before;
        });
    }
}
