using System.Reflection;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using Xamarin.Forms;
using Xamarin.Forms.Headless;

// The tests share one headless app (one Application.Current): they run one after the other.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SpreaderToolbox.Tests.Views19b;

/// <summary>
/// The shared headless app with what the views and view models of this group need: the app's own
/// service implementations (each interface a view model asks for gets the one class of the app
/// and its parts that implements it), the platform's keyboard and screen, and the pages as the
/// toolbox setup registers them for navigation.
/// </summary>
public sealed class Toolbox19b
{
    private static readonly Toolbox19b instance = new();

    /// <summary>
    /// The shared app, made the current application again (other tests start apps of their own).
    /// </summary>
    public static Toolbox19b Instance
    {
        get
        {
            instance.EnsureCurrent();
            return instance;
        }
    }

    private void EnsureCurrent() => App.OnMain(() => Application.Current = App);

    private readonly IContainerRegistry registry;

    private Toolbox19b()
    {
        registry = (IContainerRegistry)App.Container;
        registry.RegisterInstance<IKeyBoardService>(new Keyboard());
        registry.RegisterInstance<IScreen>(new Screen());

        // As App.RegisterTypes: the local store, the synchronisation services, the API on this
        // machine and the app's logger.
        registry.RegisterInstance(SpreaderToolbox.Services.Database.DbConnection.CreateConfiguration(Xamarin.Essentials.FileSystem.AppDataDirectory));
        SpreaderToolbox.Synchronization.Setup.SynchronizationSetup.RegisterTypes((from, to) => registry.RegisterSingleton(from, to), (type, services) => registry.RegisterManySingleton(type, services));
        var loggerFactory = App.Container.Resolve<Microsoft.Extensions.Logging.ILoggerFactory>();
        registry.RegisterInstance<SpreaderToolbox.Synchronization.Data.Migrations.IMigration>(new SpreaderToolbox.Synchronization.Data.Migrations.MigrationManager(
            new SpreaderToolbox.Synchronization.Data.Migrations.InitialMigration(), new SpreaderToolbox.Services.Database.MetaDataMigration(loggerFactory)));
        registry.RegisterInstance(SpreaderToolbox.Mapping.MapperSetup.CreateMapper());
        registry.RegisterSingleton(typeof(SpreaderToolbox.Synchronization.ICultureInfoService), typeof(SpreaderToolbox.CultureInfoService));
        registry.RegisterSingleton(typeof(SpreaderToolbox.Services.IMachineProfileObservationService), typeof(SpreaderToolbox.Services.EmptyMachineProfileObservationService));
        registry.RegisterSingleton(typeof(SpreaderToolbox.Spreading.IActiveDiaryService), typeof(SpreaderToolbox.Spreading.EmptyActiveDiaryService));
        registry.RegisterSingleton(typeof(SpreaderToolbox.Synchronization.Tracking.ITrackingService), typeof(SpreaderToolbox.Synchronization.Tracking.AppCenterAnalyticsTrackingService));
        var endpoints = new SpreaderToolbox.API.Configurations.ApiEndpointConfiguration(SpreaderToolbox.Configurations.LocalEndpoints.Api);
        registry.RegisterInstance<SpreaderToolbox.API.Configurations.IApiEndpointConfiguration>(endpoints);
        // The app's own factory is kept where it registered one: a replaced instance is disposed while its users hold it.
        if (!registry.IsRegistered(typeof(SpreaderToolbox.API.IApiFactory))) registry.RegisterInstance(new SpreaderToolbox.API.ApiFactoryBuilder(endpoints)
            .WithAccessTokenStorage(App.Container.Resolve<SpreaderToolbox.API.Authentication.IAccessTokenStorage>()).Build());
        // The login counts as done (or skipped), so the login page shows no promotion overlay
        // while later tests run.
        App.OnMain(() => App.Container.Resolve<SpreaderToolbox.Core.Services.IPropertyService>().StoreBoolValue(SpreaderToolbox.Core.Constants.PropertyConstants.Navigation.Login, true)).Wait();

        // Home (CustomMasterDetailPage/HomePage) waits for parts in progress: its route ends on
        // stand-ins under its names.
        registry.RegisterForNavigation<HomeStandIn>("CustomMasterDetailPage");
        registry.RegisterForNavigation<HomePageStandIn>("HomePage");
        App.OnMain(() =>
        {
            App.Resources.MergedDictionaries.Add(AppResources());
            return true;
        });
    }

    /// <summary>
    /// The app's resources (converters and styles) as App.xaml holds them.
    /// </summary>
    private static ResourceDictionary AppResources()
    {
        var directory = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(directory!.FullName, "017_SpreaderToolbox", "src", "App.xaml")))
        {
            directory = directory.Parent;
        }

        var xaml = File.ReadAllText(Path.Combine(directory.FullName, "017_SpreaderToolbox", "src", "App.xaml"));
        var start = xaml.IndexOf("<ResourceDictionary>", StringComparison.Ordinal);
        var end = xaml.LastIndexOf("</ResourceDictionary>", StringComparison.Ordinal) + "</ResourceDictionary>".Length;
        var dictionary = xaml.Substring(start, end - start).Replace("<ResourceDictionary>",
            "<ResourceDictionary xmlns=\"http://xamarin.com/schemas/2014/forms\" xmlns:x=\"http://schemas.microsoft.com/winfx/2009/xaml\" " +
            "xmlns:converter=\"clr-namespace:SpreaderToolbox.Converter;assembly=SpreaderToolbox\" " +
            "xmlns:uifwk=\"clr-namespace:Selviria.IoM.UIFramework;assembly=Selviria.IoM.UIFramework\" xmlns:xct=\"http://xamarin.com/schemas/2020/toolkit\">");
        // A converter the app does not (yet) hold is left out: the pages that use it fail to open.
        dictionary = System.Text.RegularExpressions.Regex.Replace(dictionary, @"<converter:(\w+) x:Key=""\w+"" />",
            m => typeof(SpreaderToolbox.BaseContentPage).Assembly.GetType("SpreaderToolbox.Converter." + m.Groups[1].Value) == null ? string.Empty : m.Value);
        return Xamarin.Forms.Xaml.Extensions.LoadFromXaml(new ResourceDictionary(), dictionary);
    }

    public ToolboxApp App => ToolboxApp.Instance;

    public T Resolve<T>() => (T)ResolveWithImplementations(typeof(T));

    /// <summary>
    /// Registers the page for navigation (with its view model, when given) and the services its
    /// view model needs.
    /// </summary>
    public void Register<TPage>(Type? viewModel = null) where TPage : Page
    {
        if (viewModel == null)
        {
            registry.RegisterForNavigation<TPage>();
        }
        else
        {
            ViewModelLocationProvider.Register(typeof(TPage), viewModel);
            registry.RegisterForNavigation<TPage>();
        }

        var viewModelType = ViewModelLocationProvider.GetViewModelType(typeof(TPage));
        if (viewModelType != null)
        {
            RegisterImplementations(viewModelType);
        }
    }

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

    private object ResolveWithImplementations(Type type)
    {
        RegisterImplementation(type);
        RegisterImplementations(type);
        return App.Container.Resolve(type);
    }

    private void RegisterImplementations(Type type)
    {
        var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
        foreach (var parameter in constructor?.GetParameters() ?? Array.Empty<ParameterInfo>())
        {
            RegisterImplementation(parameter.ParameterType);
        }
    }

    private void RegisterImplementation(Type service)
    {
        if (!service.IsInterface || registry.IsRegistered(service) || service == typeof(INavigationService))
        {
            return;
        }

        var implementations = Implementations(service).ToList();
        if (implementations.Count == 1)
        {
            registry.RegisterSingleton(service, implementations[0]);
            RegisterImplementations(implementations[0]);
        }
    }

    private static IEnumerable<Type> Implementations(Type service) =>
        AppDomain.CurrentDomain.GetAssemblies()
            .Where(a => a.GetName().Name is { } name && (name.StartsWith("SpreaderToolbox") || name.StartsWith("Selviria") || name.StartsWith("Xamarin.Essentials") || name.StartsWith("Unit_Conversion")) && !name.EndsWith("Tests"))
            .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.OfType<Type>(); } })
            .Where(t => t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition && service.IsAssignableFrom(t) && t.GetConstructors().Any()
                        && t.GetConstructors().All(c => c.GetParameters().All(p => p.ParameterType != service && (p.ParameterType.IsInterface || p.ParameterType.IsAbstract || p.HasDefaultValue))));

    public sealed class HomePageStandIn : ContentPage
    {
    }

    public sealed class HomeStandIn : FlyoutPage
    {
        public HomeStandIn() => Flyout = new ContentPage { Title = "Menu" };
    }

    /// <summary>
    /// The platform's keyboard: there is none to close here.
    /// </summary>
    private sealed class Keyboard : IKeyBoardService
    {
        public void CloseKeyBoard() { }
    }

    private sealed class Screen : IScreen
    {
        public string Version => "headless";
    }
}
