/*
 * Registers the synchronization services, message hub, lock manager, Polly policy registry, data
 * services and processors with the Prism container as singletons. Once the module is initialized,
 * it resolves the three synchronization services and the error handler.
 */
using System.Diagnostics.CodeAnalysis;
using Prism.Ioc;
using Prism.Modularity;
using SpreaderToolbox.Synchronization.Data;
using SpreaderToolbox.Synchronization.Locking;
using SpreaderToolbox.Synchronization.Messages;
using SpreaderToolbox.Synchronization.Policies;
using SpreaderToolbox.Synchronization.Processing;
using SpreaderToolbox.Synchronization.Tracking;

namespace SpreaderToolbox.Synchronization.Setup;

[ExcludeFromCodeCoverage]
public sealed class SynchronizationModule : IModule
{
    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        // RegisterManySingleton binds one shared instance to several interfaces. The message hub
        // therefore serves as both hub and publisher, and the content group info service and the
        // database registry are shared the same way.
        containerRegistry.RegisterSingleton<ITrackingService, AppCenterAnalyticsTrackingService>()
            .RegisterManySingleton<Selviria.IoM.Messaging.MessageHub>(typeof(Selviria.IoM.Messaging.IHub), typeof(Selviria.IoM.Messaging.IMessagePublisher))
            .RegisterSingleton<ILockManager, LockManager>()
            .RegisterInstance<Polly.Registry.IReadOnlyPolicyRegistry<string>>(PolicyProvider.CreateRegistry())
            .RegisterManySingleton<ContentGroupInfoService>(typeof(IContentGroupInfoService), typeof(IContentGroupInfoServiceSynchronous))
            .RegisterManySingleton<DatabaseRegistry>(typeof(IDatabaseRegistry), typeof(IIdentifiableDiscovery))
            .RegisterSingleton<IDailyCheckSynchronization, DailyCheckSynchronization>()
            .RegisterSingleton<IBasicSynchronization, BasicSynchronization>()
            .RegisterSingleton<IMachineProfileSynchronization, MachineProfileSynchronization>()
            .RegisterSingleton<IReadOnlyRepository<Selviria.SelmeRo.CommonTypes.Public.Stammdaten.MachineProfile>, MachineProfileReadOnlyRepository>()
            .RegisterSingleton<ISynchronizationFlowFactory, SynchronizationFlowFactory>()
            .RegisterSingleton<ICollectionProcessor<Selviria.SelmeRo.CommonTypes.Public.Stammdaten.SliderPositionFactor>, FullCollectionProcessor<Selviria.SelmeRo.CommonTypes.Public.Stammdaten.SliderPositionFactor>>()
            .RegisterSingleton<IProcessor<Dtos.MachineProfileSynchronizationPackage>, SpreadSettingsProcessor>()
            .RegisterSingleton<ICollectionProcessor<Selviria.SelmeRo.CommonTypes.Public.System.Translation>, FullCollectionProcessor<Selviria.SelmeRo.CommonTypes.Public.System.Translation>>()
            .RegisterSingleton<ICollectionProcessor<Selviria.SelmeRo.CommonTypes.Public.System.WorkingWidthLookupObject>, FullCollectionProcessor<Selviria.SelmeRo.CommonTypes.Public.System.WorkingWidthLookupObject>>()
            .RegisterSingleton<ISyncErrorHandlingService, SyncErrorHandlingService>();
    }

    public void OnInitialized(IContainerProvider containerProvider)
    {
        // Resolving forces these singletons to be constructed at module initialization instead of
        // on first use. The results are discarded here, but the container keeps the instances.
        containerProvider
            .Resolve<IDailyCheckSynchronization>();
        containerProvider
            .Resolve<IBasicSynchronization>();
        containerProvider
            .Resolve<IMachineProfileSynchronization>();
        containerProvider.Resolve<ISyncErrorHandlingService>();
    }
}
