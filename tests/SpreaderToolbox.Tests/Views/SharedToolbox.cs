using Prism.Ioc;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Headless;

// The tests share one headless app (one Application.Current): they run one after the other.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SpreaderToolbox.Tests.Views;

/// <summary>
/// The shared headless app (ToolboxApp, the real App with its own registrations), its home on
/// stand-ins, navigated as the app navigates. Each test seeds the state it needs.
/// </summary>
public sealed class SharedToolbox
{
    private static readonly SharedToolbox instance = new();

    /// <summary>
    /// The shared app, made the current application again (other tests start apps of their own).
    /// </summary>
    public static SharedToolbox Instance
    {
        get
        {
            instance.EnsureCurrent();
            return instance;
        }
    }

    private void EnsureCurrent() => App.OnMain(() => Application.Current = App);

    private SharedToolbox()
    {
        var registry = (IContainerRegistry)App.Container;
        // The login counts as done (or skipped), so the login page shows no promotion overlay
        // while later tests run.
        App.OnMain(() => App.Container.Resolve<SpreaderToolbox.Core.Services.IPropertyService>().StoreBoolValue(SpreaderToolbox.Core.Constants.PropertyConstants.Navigation.Login, true)).Wait();

        // Home (CustomMasterDetailPage/HomePage) waits for parts in progress: its route ends on
        // stand-ins under its names.
        registry.RegisterForNavigation<HomeStandIn>("CustomMasterDetailPage");
        registry.RegisterForNavigation<HomePageStandIn>("HomePage");
    }

    public ToolboxApp App => ToolboxApp.Instance;

    public T Resolve<T>() => App.Container.Resolve<T>();

    /// <summary>
    /// Navigates as the app does (through the page navigation service) and returns the page on top.
    /// </summary>
    public async Task<Page> Open(string route, INavigationParameters? parameters = null)
    {
        EnsureCurrent();
        var navigation = (INavigationService)App.Container.Resolve(typeof(INavigationService), Prism.PrismApplicationBase.NavigationServiceName);
        var result = await App.OnMain(() => navigation.NavigateAsync(route, parameters ?? new NavigationParameters()));
        Idle();
        Assert.True(result.Success, result.Exception?.ToString());
        return Top();
    }

    public Page Top() => App.OnMain(() => PageNavigationServiceTop());

    public void Idle() => HeadlessPlatform.MainLoop.WaitForIdle(TimeSpan.FromMilliseconds(100), TimeSpan.FromSeconds(10));

    /// <summary>Waits (at most about ten seconds) until the condition, checked on the main thread, holds: work the app hands to other threads leaves the main thread idle meanwhile.</summary>
    public void Until(Func<bool> condition)
    {
        for (var i = 0; i < 100 && !App.OnMain(condition); i++)
        {
            Idle();
            Thread.Sleep(50);
        }
        Assert.True(App.OnMain(condition));
    }

    /// <summary>
    /// The page on top of the navigation (dialogs and bottom sheets it shows are left aside).
    /// </summary>
    private static Page PageNavigationServiceTop()
    {
        Page page = Application.Current.MainPage;
        while (true)
        {
            switch (page)
            {
                case FlyoutPage flyout when flyout.Detail != null:
                    page = flyout.Detail;
                    break;
                case NavigationPage navigationPage when navigationPage.CurrentPage != null:
                    page = navigationPage.CurrentPage;
                    break;
                default:
                    return page;
            }
        }
    }

    public sealed class HomePageStandIn : ContentPage
    {
    }

    public sealed class HomeStandIn : FlyoutPage
    {
        public HomeStandIn() => Flyout = new ContentPage { Title = "Menu" };
    }
}
