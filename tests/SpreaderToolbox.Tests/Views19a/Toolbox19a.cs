using Microsoft.Extensions.Logging;
using Prism.Ioc;
using Selviria.IoM.AppFramework.BLE.Permissions;
using Selviria.IoM.AppFramework.BLE.Precondition.PlatformSettings;
using Selviria.IoM.AppFramework.BLE.Setup;
using Selviria.IoM.AppFramework.CAN.Setup;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.ProductDatabase.Protocol;
using Selviria.IoM.ProductDatabase.Setup;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using SpreaderToolbox.Core.DependencyContainer;
using SpreaderToolbox.Core.Setup;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.MQTT;
using SpreaderToolbox.MQTT.Messages;
using SpreaderToolbox.Services.System.Interfaces;
using SpreaderToolbox.Synchronization.Data;
using SpreaderToolbox.Synchronization.Models;
using SpreaderToolbox.Tests.Views19b;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using SpreaderToolbox.Synchronization.Diaries;
using SpreaderToolbox.Synchronization.Entities;
using SpreaderToolbox.Synchronization.Entities.Diaries;
using SpreaderToolbox.Synchronization.Entities.Diaries.Local;
using SpreaderToolbox.Synchronization.Entities.Diaries.ProductDatabase;
using SpreaderToolbox.Synchronization.Entities.Diaries.SelmeRoApi;
using SpreaderToolbox.Synchronization.Entities.Strategies;
using Zenvabex.API.J1939;
using Zenvabex.Can.Filters;

namespace SpreaderToolbox.Tests.Views19a;

/// <summary>
/// The shared headless app (Toolbox19b) with what the fertiliser and optimisation pages need besides:
/// the spreader connection (BLE, J1939 and the product database, as App sets the framework up), the
/// MQTT and retry policies of the toolbox setup, the platform's signal and JPEG services, and the
/// slider position table the sync fills.
/// </summary>
public static class Toolbox19a
{
    public static Toolbox19b Instance { get; } = Create();

    private static Toolbox19b Create()
    {
        var toolbox = Toolbox19b.Instance;
        var container = toolbox.App.Container;
        var registry = (IContainerRegistry)container;
        registry.RegisterInstance<ISignalService>(new Signal());
        registry.RegisterInstance<ImageConverter>(new Jpeg());
        registry.RegisterInstance<IPlatformSettingsService>(new PlatformSettings());
        registry.RegisterInstance<IBluetoothPermissionService>(new BluetoothPermission());
        if (!registry.IsRegistered(typeof(Xamarin.Essentials.Interfaces.IPreferences)))
            registry.RegisterSingleton<Xamarin.Essentials.Interfaces.IPreferences, Xamarin.Essentials.Implementation.PreferencesImplementation>();
        registry.RegisterInstance(SpreaderToolbox.Synchronization.Policies.PolicyProvider.CreateRegistry());
        registry.RegisterInstance<IMqttConnectionString>(new MqttConnectionString("127.0.0.1", 1883, "tests"));
        registry.RegisterSingleton<MQTTnet.Diagnostics.Logger.IMqttNetLogger, SpreaderToolbox.Logging.MqttLogger>();
        registry.RegisterInstance(new MQTTnet.MqttClientFactory());
        registry.RegisterSingleton<IMessageParser, JsonMessageParser>();
        registry.RegisterSingleton<IMessageFormatter, JsonMessageFormatter>();
        registry.RegisterSingleton<IMqttConnectionService, MqttConnectionService>();
        registry.RegisterSingleton<IMqttMessageCache, MqttMessageCache>();
        registry.RegisterSingleton<SpreaderToolbox.Synchronization.Processing.IProcessor<SpreaderToolbox.Synchronization.Dtos.AppFilterElementSynchronizationPackage>,
            SpreaderToolbox.Synchronization.UpdateMachineFavoriteAppFilterElementReferencesSynchronizationProcessor>();
        registry.Register<ValteRel.Runner.IOnnxRunner, ValteRel.Runner.OnnxRunner>();
        RegisterDiarySynchronization(registry, container.Resolve<ILoggerFactory>());

        var loggerFactory = container.Resolve<ILoggerFactory>();
        var setup = MySpreader.Setup(container.Resolve<IPlatform>(), loggerFactory).Build(new PrismIocContainerRegistryDependencyContainer(registry, container));
        Framework.Setup(setup.Platform, setup.LoggerFactory)
            .WithDependencyContainer(setup, Framework.Options.UseExternalContainer)
            .WithBleSupport(new FilterConfigurationCollection(), null, false)
            .WithJ1939(new J1939Name(new byte[] { 0x01, 0x00, 0x80, 0x2B, 0x00, 0xFF, 0x00, 0x20 }), 0xDA, true)
            .WithProductDatabase(ServerType.APP_VIA_BLE)
            .Apply();

        var factors = toolbox.Resolve<IDatabaseRegistry>().GetOrOpen(ContentGroup.Basic)!.GetCollection<SliderPositionFactor>();
        factors.InsertAsync(new[]
        {
            new SliderPositionFactor { id = "f0", machineType = "ZATS", factor = 0, value = 0 },
            new SliderPositionFactor { id = "f1", machineType = "ZATS", factor = 150, value = 300 },
        }).Wait();
        return toolbox;
    }

    /// <summary>The diary synchronisation, as the toolbox setup registers it.</summary>
    private static void RegisterDiarySynchronization(IContainerRegistry registry, ILoggerFactory loggerFactory)
    {
        registry.RegisterSingleton<IEntityRepository<Diary>, DiaryRepository>();
        registry.RegisterSingleton<IDiaryIndex, DiaryIndex>();
        registry.RegisterSingleton<IActiveDiaryRepository, SelmeRoApiActiveDiaryRepository>();
        registry.RegisterSingleton<IHistoryElementFactory, HistoryElementFactory>();
        registry.RegisterInstance(new DiarySynchronizationOptions(TransferMode.REQUEST_APPROVAL));
        registry.RegisterSingleton<IStrategyFactory, DiaryStrategyFactory>();
        registry.RegisterSingleton(typeof(IRevisionInfoResolver), (IContainerProvider c) => new VersionSourceRevisionInfoResolver<Diary>(
            new SelmeRoApiEntityVersionSource(c.Resolve<SpreaderToolbox.API.IApiFactory>(), loggerFactory),
            new LocalEntityVersionSource(c.Resolve<IEntityRepository<Diary>>(), loggerFactory),
            new ProductDatabaseEntityVersionSource(c.Resolve<IDiaryIndex>(), loggerFactory)));
        registry.RegisterSingleton(typeof(ISynchronizationStrategy), (IContainerProvider c) => new DefaultSynchronizationStrategy(new DefaultSynchronizationStrategyOptions(
            new SiteInfo(EntitySite.SelmeRoApi, "SelmeRo API", DataCapabilities.COMPLETE_ENTITIES),
            new SiteInfo(EntitySite.ProductDatabase, "product database", DataCapabilities.REDUCED_ENTITIES),
            c.Resolve<IStrategyFactory>()), loggerFactory));
        registry.RegisterSingleton<IDiaryEntitySynchronization, DefaultDiaryEntitySynchronization>();
    }

    private sealed class Signal : ISignalService
    {
        public void DoVibrateAndSoundSignalization(int count = 1, int delayInMs = 250) { }
    }

    private sealed class Jpeg : ImageConverter
    {
        public byte[] ConvertImageToJpeg(byte[] imageData, float width, float height) => imageData;
    }

    private sealed class PlatformSettings : IPlatformSettingsService
    {
        public Task<bool> RequestEnableServiceAsync(PlatformServiceName service) => Task.FromResult(true);
    }

    private sealed class BluetoothPermission : IBluetoothPermissionService
    {
        public event EventHandler PermissionGranted { add { } remove { } }
        public bool PlatformNeedsToAskForPermission => false;
        public bool PlatformNeedsLocationService => false;
        public bool ArePermissionsGranted => true;
        public Task<bool> CheckAndRequestPermission() => Task.FromResult(true);
    }
}
