using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Prism.Ioc;
using Prism.Unity;
using Selviria.IoM.AppFramework.Authentication.Configuration;
using Selviria.IoM.AppFramework.Authentication.Setup;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Core.Hooking;
using Selviria.IoM.AppFramework.Core.Threading;
using Selviria.IoM.UIFramework.Services;
using Selviria.IoM.UIFramework.Setup;
using SpreaderToolbox.API.Authentication;
using SpreaderToolbox.Configurations;
using SpreaderToolbox.Core.DependencyContainer;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Models.Features;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Core.Setup;
using SpreaderToolbox.Core.XmlParser;
using SpreaderToolbox.Services;
using SpreaderToolbox.Services.Features;
using SpreaderToolbox.Services.Login;
using SpreaderToolbox.Services.System;
using SpreaderToolbox.Services.WhatsNew;
using Xamarin.Essentials.Implementation;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Headless;

namespace SpreaderToolbox.Tests;

/// <summary>
/// The app's setup chain on this machine, headless: the platform registers its part, then the chain
/// (MySpreader.Setup(...).Build(...), the framework with the container as external container) and
/// the services the start resolves, all in Prism's one container.
/// </summary>
public sealed class ToolboxApp : PrismApplication
{
    public static readonly HashSet<FeatureType> UnsupportedFeatures = new() { FeatureType.Bluetooth };

    public static ToolboxApp Instance { get; } = Start();

    public ToolboxApp() : base(new PlatformInitializer())
    {
    }

    public List<string> Applied { get; } = new();

    public T OnMain<T>(Func<T> func) => HeadlessPlatform.MainLoop.Invoke(func);

    protected override void RegisterTypes(IContainerRegistry containerRegistry)
    {
        var setup = new ProbeSetup(MySpreader.Setup(Container.Resolve<IPlatform>(), NullLoggerFactory.Instance)
            .Build(new PrismIocContainerRegistryDependencyContainer(containerRegistry, Container)), Applied);
        setup.RegisterSingleton<IReportService, ReportService>();
        setup.RegisterManySingleton(typeof(PropertyService), typeof(IAccessTokenStorage), typeof(IPropertyService));
        setup.RegisterSingleton<IXmlParserService, XmlParserService>();
        setup.RegisterSingleton<IBulletinParsingService, BulletinParsingService>();
        setup.RegisterSingleton<IVersionTracking, VersionTrackingImplementation>();
        setup.RegisterForNavigation<NavigationPage>();

        containerRegistry.RegisterSingleton<IMainThread, MainThreadImplementation>();
        containerRegistry.RegisterSingleton<IOverlayService, OverlayService>();
        containerRegistry.RegisterSingleton<INavigationStackService, NavigationStackService>();
        containerRegistry.RegisterSingleton<IFeatureService, FeatureService>();
        containerRegistry.RegisterSingleton<IBasicNavigationService, BasicNavigationService>();
        containerRegistry.RegisterSingleton<ILoginService, LoginService>();
        containerRegistry.RegisterSingleton<IWhatsNewService, WhatsNewService>();
        containerRegistry.RegisterSingleton<IAuthenticationServiceWrapper, AuthenticationServiceWrapper>();

        Framework.Setup(setup.Platform, setup.LoggerFactory)
            .WithDependencyContainer(setup, Framework.Options.UseExternalContainer)
            .WithAuthentication(new AuthenticationConfiguration(LocalEndpoints.Authentication, AuthenticationClientConfiguration.Production, null))
            .WithServiceDiscovery()
            .WithUiFramework(options => options.LookupAssemblies = new List<System.Reflection.Assembly> { typeof(SpreaderToolbox.ViewModels.DialogViewModels.FeatureHidingDialogViewModel).Assembly })
            .Apply();
        setup.Apply();
    }

    protected override void OnInitialized()
    {
        Resources.MergedDictionaries.Add(new Selviria.IoM.UIFramework.AllResources());
        MainPage = new NavigationPage(new ContentPage { Title = "Home" });
    }

    private static ToolboxApp Start()
    {
        Xamarin.Essentials.FileSystem.AppDataDirectory = Directory.CreateTempSubdirectory().FullName;
        var app = (ToolboxApp)HeadlessPlatform.Start(() => new ToolboxApp());
        app.Container.Resolve<IFeatureService>().Initialize().Wait();
        return app;
    }

    private sealed class ProbeSetup : MySpreaderSetup
    {
        private readonly List<string> applied;

        public ProbeSetup(MySpreaderSetup setup, List<string> applied) : base(setup) => this.applied = applied;

        protected override void DoApply() => applied.Add(nameof(ProbeSetup));
    }

    /// <summary>
    /// What a platform head registers: the platform and which features this device supports.
    /// </summary>
    private sealed class PlatformInitializer : IPlatformInitializer, IPlatformFeatureService
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            DependencyService.Register<Xamarin.Forms.Internals.IDeserializer, PropertiesStore>();
            containerRegistry.RegisterInstance<IPlatform>(new TestPlatform());
            containerRegistry.RegisterInstance<IPlatformFeatureService>(this);
        }

        public Task<bool> IsSupported(FeatureType featureType) => Task.FromResult(!UnsupportedFeatures.Contains(featureType));
    }

    /// <summary>
    /// Keeps Application.Properties in memory (the headless platform has no store for them).
    /// </summary>
    private sealed class PropertiesStore : Xamarin.Forms.Internals.IDeserializer
    {
        private static IDictionary<string, object> saved = new Dictionary<string, object>();

        public Task<IDictionary<string, object>> DeserializePropertiesAsync() => Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>(saved));

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            saved = new Dictionary<string, object>(properties);
            return Task.CompletedTask;
        }
    }

    private sealed class TestPlatform : MainAndPoolSchedulerPair, IPlatform
    {
        public TestPlatform() : base(TaskScheduler.Default) { }

        public IHookRegistry Hooks { get; } = new HookRegistry();
    }
}

public class SetupChainTests
{
    private readonly ToolboxApp app = ToolboxApp.Instance;

    [Fact]
    public void The_chain_registers_into_one_container_and_applies_its_setups()
    {
        var services = new[]
        {
            typeof(ILoggerFactory), typeof(IPlatform), typeof(IReportService), typeof(IXmlParserService), typeof(IOverlayService),
            typeof(INavigationStackService), typeof(IFeatureService), typeof(IBasicNavigationService), typeof(ILoginService),
            typeof(IWhatsNewService), typeof(IAuthenticationServiceWrapper), typeof(Selviria.IoM.AppFramework.Core.ServiceDiscovery.IServiceDiscoveryService),
        };

        Assert.All(services, service => Assert.NotNull(app.Container.Resolve(service)));
        Assert.Same(app.Container.Resolve(typeof(IPropertyService)), app.Container.Resolve(typeof(IAccessTokenStorage)));
        Assert.Equal(new[] { "ProbeSetup" }, app.Applied);
    }
}
