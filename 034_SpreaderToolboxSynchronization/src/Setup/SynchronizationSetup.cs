/*
 * Registers the synchronization services through two caller-supplied callbacks, so the setup is
 * not tied to one container. Each call maps a service type to a singleton implementation:
 * full-collection processors for several entity types, locking, flow creation, error handling,
 * each synchronization kind, the machine-profile repository and an HTTP content serializer. The
 * second callback binds one implementation to several service types for classes that must be
 * reachable through more than one interface.
 */
using System.Diagnostics.CodeAnalysis;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Selviria.SelmeRo.CommonTypes.Public.System;
using Refit;
using SpreaderToolbox.API.Profiling;
using SpreaderToolbox.Synchronization.Data;
using SpreaderToolbox.Synchronization.Locking;
using SpreaderToolbox.Synchronization.Dtos;
using SpreaderToolbox.Synchronization.Entities;
using SpreaderToolbox.Synchronization.Processing;

namespace SpreaderToolbox.Synchronization.Setup {
    [ExcludeFromCodeCoverage]
    public static class SynchronizationSetup {
        /// <summary>
        /// Matches the category name that SyncErrorHandlingService passes to its logger as a
        /// literal.
        /// </summary>
        public const string LOG_TAG = "Sync";

        /// <summary>
        /// The first callback receives (service type, implementation type); the second receives the
        /// implementation type first, then the array of service types it should serve.
        /// </summary>
        public static void RegisterTypes(System.Action<System.Type, System.Type> registerSingleton, System.Action<System.Type, System.Type[]> registerManySingleton) {
            registerSingleton(typeof(ICollectionProcessor<Translation>), typeof(FullCollectionProcessor<Translation>));
            registerSingleton(typeof(ICollectionProcessor<SliderPositionFactor>), typeof(FullCollectionProcessor<SliderPositionFactor>));
            registerSingleton(typeof(ICollectionProcessor<WorkingWidthLookupObject>), typeof(FullCollectionProcessor<WorkingWidthLookupObject>));
            registerSingleton(typeof(IProcessor<MachineProfileSynchronizationPackage>), typeof(SpreadSettingsProcessor));

            registerSingleton(typeof(ILockManager), typeof(LockManager));
            registerSingleton(typeof(ISynchronizationFlowFactory), typeof(SynchronizationFlowFactory));
            registerSingleton(typeof(ISyncErrorHandlingService), typeof(SyncErrorHandlingService));
            registerSingleton(typeof(IDailyCheckSynchronization), typeof(DailyCheckSynchronization));
            registerSingleton(typeof(IBasicSynchronization), typeof(BasicSynchronization));
            registerSingleton(typeof(IMachineProfileSynchronization), typeof(MachineProfileSynchronization));
            registerSingleton(typeof(IProcessor<MachineProfileSynchronizationPackage>), typeof(SpreadSettingsProcessor));

            registerSingleton(typeof(IReadOnlyRepository<MachineProfile>), typeof(MachineProfileReadOnlyRepository));

            registerSingleton(typeof(IHttpContentSerializer), typeof(ProfilingJsonContentSerializer));

            registerSingleton(typeof(ISpreadTableCountriesSynchronization), typeof(SpreadTableCountriesSynchronization));
            registerSingleton(typeof(ICollectionProcessor<SpreadTableSupportedCountry>), typeof(FullCollectionProcessor<SpreadTableSupportedCountry>));

            // The registry is exposed both as IDatabaseRegistry, which the synchronizations use,
            // and as IIdentifiableDiscovery.
            registerManySingleton(typeof(DatabaseRegistry), new []{ typeof(IDatabaseRegistry), typeof(IIdentifiableDiscovery) });
            registerManySingleton(typeof(ContentGroupInfoService), new []{ typeof(IContentGroupInfoService), typeof(IContentGroupInfoServiceSynchronous) });
            registerManySingleton(typeof(Selviria.IoM.Messaging.MessageHub), new []{ typeof(Selviria.IoM.Messaging.IHub), typeof(Selviria.IoM.Messaging.IMessagePublisher) });
        }
    }
}
