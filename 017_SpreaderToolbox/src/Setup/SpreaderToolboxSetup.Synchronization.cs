using Polly.Registry;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using SpreaderToolbox.API;
using SpreaderToolbox.Synchronization.Diaries;
using SpreaderToolbox.Synchronization.Entities;
using SpreaderToolbox.Synchronization.Entities.Diaries;
using SpreaderToolbox.Synchronization.Entities.Diaries.Local;
using SpreaderToolbox.Synchronization.Entities.Diaries.ProductDatabase;
using SpreaderToolbox.Synchronization.Entities.Diaries.SelmeRoApi;
using SpreaderToolbox.Synchronization.Entities.Strategies;
using SpreaderToolbox.Synchronization.Policies;
using SpreaderToolbox.Synchronization.Setup;
using SpreaderToolbox.Synchronization.Tracking;

namespace SpreaderToolbox.Setup
{
    public partial class SpreaderToolboxSetup
    {
        /// <summary>
        /// Registers the synchronisation with the backend (034) and the diary synchronisation
        /// between this device, the backend and the spreader's product database (036) that DoApply
        /// and the app resolve. The backend's copy of a diary is the complete one; the spreader
        /// keeps a reduced one.
        /// </summary>
        private void SetupSynchronization()
        {
            // The shared synchronization types are registered through this class's own
            // registration methods, so they share its container.
            SynchronizationSetup.RegisterTypes(RegisterSingleton, RegisterManySingleton);
            RegisterSingleton<ITrackingService, AppCenterAnalyticsTrackingService>();
            RegisterSingleton<IReadOnlyPolicyRegistry<string>>(PolicyProvider.CreateRegistry());

            RegisterSingleton<IEntityRepository<Diary>, DiaryRepository>();
            RegisterSingleton<IDiaryIndex, DiaryIndex>();
            RegisterSingleton<IActiveDiaryRepository, SelmeRoApiActiveDiaryRepository>();
            RegisterSingleton<IHistoryElementFactory, HistoryElementFactory>();
            // Diary transfers run in REQUEST_APPROVAL mode.
            RegisterSingleton(new DiarySynchronizationOptions(TransferMode.REQUEST_APPROVAL));
            RegisterSingleton<IStrategyFactory, DiaryStrategyFactory>();
            // The revision resolver reads a diary's version from three sites: the backend API, the
            // local repository and the product database index. It is built per resolve from the
            // registrations above.
            RegisterFactory<IRevisionInfoResolver>(c => new VersionSourceRevisionInfoResolver<Diary>(
                new SelmeRoApiEntityVersionSource(c.Resolve<IApiFactory>(), LoggerFactory),
                new LocalEntityVersionSource(c.Resolve<IEntityRepository<Diary>>(), LoggerFactory),
                new ProductDatabaseEntityVersionSource(c.Resolve<IDiaryIndex>(), LoggerFactory)));
            // The backend is declared as holding complete diaries and the product database reduced
            // ones. Changing these capabilities changes how the two copies are reconciled.
            RegisterFactory<ISynchronizationStrategy>(c => new DefaultSynchronizationStrategy(new DefaultSynchronizationStrategyOptions(
                new SiteInfo(EntitySite.SelmeRoApi, "SelmeRo API", DataCapabilities.COMPLETE_ENTITIES),
                new SiteInfo(EntitySite.ProductDatabase, "product database", DataCapabilities.REDUCED_ENTITIES),
                c.Resolve<IStrategyFactory>()), LoggerFactory));
            // Depends on the resolver and strategy registered above, so those must stay
            // registered.
            RegisterSingleton<IDiaryEntitySynchronization, DefaultDiaryEntitySynchronization>();
        }
    }
}
