/*
 * Bootstraps the Xamarin.Forms Prism application. RegisterTypes builds the dependency container: a
 * setup chain from the shared spreader framework, a long list of app services, and endpoint
 * configurations chosen from ApiStorage.SelectedEnvironment. It then applies the framework setup
 * on the same container. OnInitialized resolves and starts core services, loads the XAML and
 * starts navigation to the start page. Later, the lifecycle overrides notify the lifecycle service
 * and raise AppStateChanged. The App instance is also registered as the provider of a per-launch
 * session id and a persisted installation id, and it hands incoming app links with a long enough
 * query to the QR service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Threading.Tasks;
using AutoMapper;
using Zenvabex.API.J1939;
using Zenvabex.Can.Filters;
using Selviria.IoM.AppFramework.BLE.Setup;
using Selviria.IoM.AppFramework.Authentication.Configuration;
using Selviria.IoM.AppFramework.Authentication.Setup;
using Selviria.IoM.AppFramework.CAN.Setup;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Core.IoC;
using Selviria.IoM.AppFramework.Core.Lifecycle;
using Selviria.IoM.AppFramework.Core.Logging;
using Selviria.IoM.AppFramework.Core.Setup;
using Selviria.IoM.AppFramework.Licensing.Configuration;
using Selviria.IoM.AppFramework.Licensing.Setup;
using Selviria.IoM.ProductDatabase.Protocol;
using Selviria.IoM.ProductDatabase.Setup;
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Services;
using Selviria.IoM.UIFramework.Setup;
using Acr.UserDialogs;
using Prism.Ioc;
using Prism.Plugin.Popups;
using Prism.Unity;
using SpreaderToolbox.API.Authentication;
using SpreaderToolbox.API;
using SpreaderToolbox.API.Configurations;
using SpreaderToolbox.Configurations;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Core.Setup;
using SpreaderToolbox.CalibrationAid.Setup;
using SpreaderToolbox.DependencyServices.Calculation;
using SpreaderToolbox.DependencyServices.DataMigrationInterfaces;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.DependencyServices.RepositoryInterfaces;
using SpreaderToolbox.DependencyServices.RestInterfaces;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.DependencyServices.StateServiceInterface;
using SpreaderToolbox.Mapping;
using SpreaderToolbox.Enum;
using SpreaderToolbox.Models.EventArguments;
using SpreaderToolbox.Models.Intern;
using SpreaderToolbox.MQTT;
using SpreaderToolbox.ProductDatabase;
using SpreaderToolbox.QR.Setup;
using SpreaderToolbox.QR.Services;
using SpreaderToolbox.Rest.ChildRest;
using SpreaderToolbox.Services;
using SpreaderToolbox.Services.Calculation;
using SpreaderToolbox.Services.Database;
using SpreaderToolbox.Services.DataMigration;
using SpreaderToolbox.Services.EasyMix;
using SpreaderToolbox.Services.Features;
using SpreaderToolbox.Services.Licenses;
using SpreaderToolbox.Services.Login;
using SpreaderToolbox.Services.MachineProfileCreation;
using SpreaderToolbox.Services.ModelServices;
using SpreaderToolbox.Services.StateServices;
using SpreaderToolbox.Services.System;
using SpreaderToolbox.Services.User;
using SpreaderToolbox.Services.WhatsNew;
using SpreaderToolbox.Setup;
using SpreaderToolbox.Spreading;
using SpreaderToolbox.Synchronization;
using SpreaderToolbox.Synchronization.Data;
using SpreaderToolbox.Synchronization.Data.Migrations;
using SpreaderToolbox.Synchronization.Diaries;
using SpreaderToolbox.Synchronization.Dtos;
using SpreaderToolbox.Synchronization.Entities;
using SpreaderToolbox.Synchronization.Processing;
using SpreaderToolbox.Units;
using SpreaderToolbox.ViewModels.UserFolder;
using SpreaderToolbox.QR;
using SpreaderToolbox.QR.Extensions;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Microsoft.AppCenter.Crashes;
using ValteRel.Runner;
using Unit_Conversion.DependencyServices.ServiceInterfaces;
using Unit_Conversion.Services;
using Xamarin.Essentials;
using Xamarin.Essentials.Implementation;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Nito.AsyncEx;
using SpreaderToolbox.Core;
using SpreaderToolbox.Core.DependencyContainer;

[assembly:XamlCompilation(XamlCompilationOptions.Compile)]
// ReSharper disable once CheckNamespace
namespace SpreaderToolbox
{
    public partial class App : PrismApplication, ISessionIdProvider, IInstallationIdProvider
    {
        /// <summary>
        /// Key under which the installation id is kept in Application.Properties, so it survives
        /// restarts once saved.
        /// </summary>
        public const string PROPERTY_INSTALLATIONID = "APP_INSTALLATIONID";

        /// <summary>
        /// Set at the start of RegisterTypes, so every member that runs after registration can use
        /// the logger.
        /// </summary>
        private ILoggerFactory _loggerFactory;
        private ILogger _logger;

        /// <summary>
        /// Generated once per App instance. Each process start therefore gets a new session id,
        /// unlike InstallationId.
        /// </summary>
        public string SessionId { get; } = UniqueId.Generate();

        public App(IPlatformInitializer platformInitializer = null) : base(platformInitializer) { }

        public string InstallationId
        {
            get
            {
                // The pattern check also rejects a stored value that is not a string; in that case
                // a new id replaces it.
                if (Properties.TryGetValue(PROPERTY_INSTALLATIONID, out var value) &&
                    value is string id)
                {
                    return id;
                }

                // First read without a stored id: create one, store it in Properties and start a
                // save. The save is not awaited, so the getter returns at once.
                var installationId = UniqueId.Generate();
                Properties[PROPERTY_INSTALLATIONID] = installationId;
                SavePropertiesAsync().Ignore();

                return installationId;
            }
        }

        /// <summary>
        /// Raised as the app comes to the foreground or goes to the background; the app's lifecycle service keeps the state.
        /// </summary>
        public event EventHandler<AppStateChangedEventArgs> AppStateChanged;

        protected override void OnStart()
        {
            // The lifecycle service is called before AppStateChanged is raised, so handlers
            // already see the updated lifecycle state.
            Container.Resolve<IAppLifecycleService>().OnStart();
            // OnStart and OnResume both report FOREGROUND; subscribers cannot tell a cold start
            // from a resume through this event.
            AppStateChanged?.Invoke(this, new AppStateChangedEventArgs(AppState.FOREGROUND));
        }

        protected override void OnSleep()
        {
            // Same order as OnStart: the lifecycle service first, then BACKGROUND is published to
            // subscribers.
            Container.Resolve<IAppLifecycleService>().OnSleep();
            AppStateChanged?.Invoke(this, new AppStateChangedEventArgs(AppState.BACKGROUND));
        }

        protected override void OnResume()
        {
            Container.Resolve<IAppLifecycleService>().OnResume();
            AppStateChanged?.Invoke(this, new AppStateChangedEventArgs(AppState.FOREGROUND));
        }

        protected override void OnInitialized()
        {
            // Services are started before InitializeComponent and navigation, so they are already
            // running when the first page loads.
            StartServices();

            Device.SetFlags(new[] { "DragAndDrop_Experimental", "Shapes_Experimental" });

            InitializeComponent();

            // Navigation is not awaited. The continuation runs only if the task faulted, and it
            // logs and reports each inner exception. Handle returns true for all of them, so none
            // is rethrown.
            OnNavigateToStart()
                .ContinueWith(task => task.Exception?.Handle(exception =>
                {
                    _logger.LogError(exception, "Exception occured while navigating to start");
                    // Resolved only inside the failure path; IReportService must already be
                    // registered and initialized by StartServices.
                    Container.Resolve<IReportService>()
                     .SendCrashReport(exception);
                    return true;
                }), TaskContinuationOptions.OnlyOnFaulted)
                .ConfigureAwait(false);
        }

        private void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (e.ExceptionObject != null)
            {
                _logger.LogError($"{e.ExceptionObject}");
            }
        }

        private void TaskSchedulerOnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            e.Exception.Handle(exception =>
            {
                _logger.LogError(exception, $"Unobserved task exception");
                return true;
            });
        }

        private async Task OnNavigateToStart()
        {
            // Delegates the choice and display of the first page to the registered
            // IBasicNavigationService.
            await Container.Resolve<IBasicNavigationService>().OnNavigateToAppStart();
        }

        protected override async void OnAppLinkRequestReceived(Uri uri)
        {
            // Only links whose host ends with the datasheet domain are handled, compared
            // case-insensitively; all other links are ignored.
            if (uri.Host.EndsWith("datasheet-link.example",
                    StringComparison.OrdinalIgnoreCase))
            {
                // Uri.Query includes the leading '?', which is cut off here. For example,
                // "?ABCDEFGHIJKLMNOPQRSTxyz" gives "ABCDEFGHIJKLMNOPQRSTxyz", and an empty query
                // gives an empty string.
                var data = uri.Query.Length > 0 ? uri.Query.Substring(1, uri.Query.Length - 1) : string.Empty;
                var qrService = Container.Resolve<IQrService>();
                // Data shorter than 20 characters is dropped without action. For the 23-character
                // example, the first 20 characters "ABCDEFGHIJKLMNOPQRST" become the datasheet
                // key, and the full string is used to detect the QR type.
                if (qrService != null && !string.IsNullOrEmpty(data) && data.Length >= 20)
                {
                    await qrService.SyncDataSheet(data.Substring(0, 20),
                        data!.CheckStringForQrType());
                }
            }
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // The logger factory must exist first, because the setup chain and MetaDataMigration
            // below both take it.
            _loggerFactory = CreateLoggerFactory();
            _logger = _loggerFactory.CreateLogger(this);

            // Relies on IPlatform already being resolvable from Container at this point. The setup
            // wraps both the registry and the container, so the framework's own registrations go
            // into the same Prism container as the ones below.
            MySpreaderSetup setup = MySpreader.Setup(Container.Resolve<IPlatform>(), _loggerFactory)
                .Build(new PrismIocContainerRegistryDependencyContainer(containerRegistry, Container))
                .WithSpreaderToolbox(SpreaderToolboxSetup.SetupOptions.ALL)
                .WithQr()
                .WithCalibrationAid();
            
            // Services registered with Register get a new instance per resolve; those registered
            // with RegisterSingleton share one instance for the app's lifetime.
            containerRegistry.RegisterSingleton<IIdentifiableService, IdentifiableService>();
            containerRegistry.RegisterInstance(MapperSetup.CreateMapper());
            containerRegistry.Register<LoginPageViewModel>();
            containerRegistry.RegisterSingleton<ILicensesManagementService, LicensesManagementService>();
            containerRegistry.Register<IUnitConverterService, UnitConverterService>();
            containerRegistry.Register<IUnitResolverService, UnitResolverService>();
            containerRegistry.Register<IValueFormattingService, ValueFormattingService>();
            containerRegistry.Register<ILookupService, LookupService>();
            containerRegistry.Register<ISpreadSettingCalculationService, SpreadSettingCalculationService>();
            containerRegistry.Register<IWorkingWidthLookUpService, WorkingWidthLookUpService>();
            containerRegistry.Register<IMaterialTestRestService, MaterialTestRestService>();
            containerRegistry.Register<IMachineProfileRestService, MachineProfileRestService>();
            containerRegistry.Register<IDiscRestService, DiscRestService>();
            containerRegistry.Register<ISpreadSettingRestService, SpreadSettingRestService>();
            containerRegistry.Register<IFileStorageRestService, FileStorageRestService>();
            containerRegistry.Register<ISyncRestService, SyncRestService>();
            containerRegistry.Register<IDiaryRestService, DiaryRestService>();
            containerRegistry.Register<IConnectionService, ConnectionService>();
            containerRegistry.Register<IMathService, MathService>();
            containerRegistry.Register<IPermissionService, PermissionService>();
            containerRegistry.Register<IFilterService, FilterService>();
            containerRegistry.RegisterSingleton<IAccountManagementService, AccountManagementService>();
            containerRegistry.Register<IDiaryService, DiaryService>();
            containerRegistry.RegisterSingleton<IMachineProfileRepository, MachineProfileRepository>();
            containerRegistry.RegisterSingleton<IMachineProfileService, MachineProfileService>();
            containerRegistry.RegisterSingleton<ICurrentMachineProfileStateMachine, CurrentMachineProfileStateMachine>();
            containerRegistry.RegisterSingleton<ISpreadSettingService, SpreadSettingService>();
            containerRegistry.RegisterSingleton<IMachineTypeModelService, MachineTypeModelService>();
            containerRegistry.RegisterSingleton<IFileService, FileService>();
            containerRegistry.RegisterSingleton<ITranslationService, TranslationService>();
            containerRegistry.RegisterSingleton<IDataMigrationService, DataMigrationService>();
            containerRegistry.RegisterSingleton<ISliderPositionFactorService,
                SliderPositionFactorService>();
            containerRegistry.RegisterSingleton<IImageFactory, ImageFactory>();
            containerRegistry.RegisterSingleton<IFileRepository<FileStoreInfo>, FileRepository>();
            containerRegistry.RegisterSingleton<IEasyMixService, EasyMixService>();
            containerRegistry.RegisterSingleton<IMaterialFavoriteService, MaterialFavoriteService>();
            containerRegistry.RegisterSingleton<IDiaryHistoryElementFactory, DiaryHistoryElementFactory>();
            containerRegistry.RegisterSingleton<ISpreadTableSupportedCountriesService,
                SpreadTableSupportedCountriesService>();
            containerRegistry.RegisterSingleton<IBluetoothService, BluetoothService>();
            containerRegistry.RegisterSingleton<INavigationStackService, NavigationStackService>();
            containerRegistry.RegisterSingleton<IGlobalStateService, GlobalStateService>();
            containerRegistry.RegisterSingleton<IAppFilterElementService, AppFilterElementService>();
            containerRegistry.RegisterSingleton<IDiaryStateService, DiaryStateService>();
            containerRegistry.RegisterSingleton<IScheduleService, ScheduleService>();
            containerRegistry.RegisterSingleton<ILegacySyncBridge, LegacySyncBridge>();

            containerRegistry.RegisterSingleton<IDeviceInfo, DeviceInfoImplementation>();
            containerRegistry.RegisterSingleton<IMainThread, MainThreadImplementation>();
            containerRegistry.RegisterSingleton<IConnectivity, ConnectivityImplementation>();
            containerRegistry.RegisterSingleton<ILauncher, LauncherImplementation>();
            containerRegistry.RegisterSingleton<IDeviceDisplay, DeviceDisplayImplementation>();
            containerRegistry.RegisterSingleton<IBrowser, BrowserImplementation>();
            containerRegistry.RegisterSingleton<IEmail, EmailImplementation>();

            containerRegistry.RegisterSingleton<IIoMLogger, IoMLogger>();
            containerRegistry.RegisterSingleton<DependencyServices.ServiceInterfaces.ILogger, Services.System.Logger>();
            // One AppLifecycleService instance is exposed under both lifecycle interfaces. The
            // framework interface used in OnStart and OnSleep and the app's own interface
            // therefore share one state.
            containerRegistry.RegisterManySingleton<Services.AppLifecycle.AppLifecycleService>(typeof(IAppLifecycleService), typeof(Services.AppLifecycle.IAppLifecycleService));
            containerRegistry.RegisterSingleton<IOverlayService, OverlayService>();
            containerRegistry.RegisterSingleton<IBasicNavigationService, BasicNavigationService>();
            containerRegistry.RegisterSingleton<IWhatsNewService, WhatsNewService>();
            containerRegistry.RegisterSingleton<ILoginService, LoginService>();
            
            containerRegistry.Register<IOnnxRunner, OnnxRunner>();
            // The App itself is the provider for both ids. Consumers read SessionId and
            // InstallationId from this instance.
            containerRegistry.RegisterInstance<ISessionIdProvider>(this);
            containerRegistry.RegisterInstance<IInstallationIdProvider>(this);
            containerRegistry.RegisterInstance(UserDialogs.Instance);
            containerRegistry.RegisterSingleton<IPreferences, PreferencesImplementation>();
            containerRegistry.RegisterPopupNavigationService();

            containerRegistry.RegisterSingleton<IPermissions, PermissionsImplementation>();

            // The local database configuration is tied to the MyDocuments special folder.
            containerRegistry.RegisterInstance(DbConnection.CreateConfiguration(Environment.SpecialFolder.MyDocuments));
            // The migration manager receives InitialMigration before MetaDataMigration; the latter
            // needs the logger factory created at the top of this method.
            containerRegistry.RegisterInstance<IMigration>(new MigrationManager(new InitialMigration(), new MetaDataMigration(_loggerFactory)));
            containerRegistry.RegisterSingleton<ICultureInfoService, CultureInfoService>();
            containerRegistry.RegisterSingleton<IProcessor<AppFilterElementSynchronizationPackage>, UpdateMachineFavoriteAppFilterElementReferencesSynchronizationProcessor>();
            containerRegistry.Register<IEasycheckFeedbackService, EasycheckFeedbackService>();

            // Picks the endpoint set from the selected environment; this also logs the environment
            // through the logger set up above.
            var apiEndpointConfiguration = ResolveApiEndpointConfiguration();
            // IAccessTokenStorage must already be resolvable here, because the API factory is
            // built eagerly during registration rather than on first use.
            var apiFactory = new ApiFactoryBuilder(apiEndpointConfiguration)
                .WithAccessTokenStorage(Container.Resolve<IAccessTokenStorage>())
                .Build();

            // The configuration and the built factory are both registered as instances, so every
            // consumer shares the same objects.
            containerRegistry
                .RegisterInstance(apiEndpointConfiguration)
                .RegisterInstance(apiFactory);
            
            containerRegistry.RegisterSingleton<ISynchronizationService, SynchronizationService>();
            containerRegistry.RegisterSingleton<IHistoryElementSynchronizationService, HistoryElementSynchronizationService>();
            containerRegistry.RegisterSingleton<IDownloadMachineProfileService, DownloadMachineProfileService>();
            containerRegistry.RegisterSingleton<IHtmlResourceLoader, HtmlResourceLoader>();
            containerRegistry.RegisterSingleton<ProductPropertyMapping>();
            containerRegistry.RegisterSingleton<IFeatureService, FeatureService>();
            containerRegistry.RegisterSingleton<ISpreadingProcessService, SpreadingProcessService>();
            
            containerRegistry.RegisterInstance(ResolveMqttConfiguration());
            containerRegistry.RegisterSingleton<IMachineProfileObservationService, EmptyMachineProfileObservationService>();
            containerRegistry.RegisterSingleton<IActiveDiaryService, EmptyActiveDiaryService>();
            containerRegistry.RegisterSingleton<IEntityRepository<Diary>, DiaryRepository>();
            containerRegistry.RegisterSingleton<ICalibrationAidService, CalibrationAidService>();
            containerRegistry.RegisterSingleton<IAuthenticationServiceWrapper, AuthenticationServiceWrapper>();
            
            // Runs after all app registrations and before setup.Apply. The framework setup uses
            // this same setup object as its external container.
            InitializeAppFramework(setup);

            setup.Apply();
        }

        private IApiEndpointConfiguration ResolveApiEndpointConfiguration()
        {
            // The environment chosen in the environment picker (or by the host), kept by ApiStorage.
            _logger?.LogInformation($"Running in environment: {ApiStorage.SelectedEnvironment}");

            // LOCAL builds a configuration from LocalEndpoints. DEVELOP and STAGING use their
            // presets, and every other value, PRODUCTION included, falls through to Production.
            var configuration = ApiStorage.SelectedEnvironment switch
            {
                SpreaderEnvironment.LOCAL => new ApiEndpointConfiguration(LocalEndpoints.Api),
                SpreaderEnvironment.DEVELOP => ApiEndpointConfiguration.Development,
                SpreaderEnvironment.STAGING => ApiEndpointConfiguration.Staging,
                _ => ApiEndpointConfiguration.Production,
            };
            // Sets a 180-second timeout on whichever configuration was chosen before it is
            // returned.
            configuration.Timeout = TimeSpan.FromSeconds(180);

            return configuration;
        }

        private static EndpointConfiguration ResolveMqttConfiguration()
        {
            // Uses the same environment mapping as the API endpoints, so the MQTT broker matches
            // the chosen API environment, with Production as the fallback.
            return ApiStorage.SelectedEnvironment switch
            {
                SpreaderEnvironment.LOCAL => new EndpointConfiguration(LocalEndpoints.MqttServer, LocalEndpoints.MqttPort),
                SpreaderEnvironment.DEVELOP => EndpointConfiguration.Development,
                SpreaderEnvironment.STAGING => EndpointConfiguration.Staging,
                _ => EndpointConfiguration.Production,
            };
        }

        private static AuthenticationConfiguration ResolveAuthenticationConfiguration()
        {
            // Unlike the other resolvers, only LOCAL and PRODUCTION have their own arms here.
            // DEVELOP, STAGING and any other value all use the Staging endpoint and client
            // configuration.
            return ApiStorage.SelectedEnvironment switch
            {
                SpreaderEnvironment.LOCAL => new AuthenticationConfiguration(LocalEndpoints.Authentication, AuthenticationClientConfiguration.Production, null),
                SpreaderEnvironment.PRODUCTION => new AuthenticationConfiguration(AuthenticationEndpointConfiguration.Production, AuthenticationClientConfiguration.Production, null),
                _ => new AuthenticationConfiguration(AuthenticationEndpointConfiguration.Staging, AuthenticationClientConfiguration.Staging, null),
            };
        }

        private static ILicensingEndpointConfiguration ResolveLicensingConfiguration()
        {
            // LOCAL takes its licensing endpoint from LocalEndpoints; other values follow the same
            // develop/staging/production mapping as the API, with Production as the fallback.
            return ApiStorage.SelectedEnvironment switch
            {
                SpreaderEnvironment.LOCAL => LocalEndpoints.Licensing,
                SpreaderEnvironment.DEVELOP => LicensingGatewayEndpointConfiguration.Development,
                SpreaderEnvironment.STAGING => LicensingGatewayEndpointConfiguration.Staging,
                _ => LicensingGatewayEndpointConfiguration.Production,
            };
        }

        private void InitializeAppFramework(MySpreaderSetup setup)
        {
            var authenticationConfiguration = ResolveAuthenticationConfiguration();
            var licensingConfiguration = ResolveLicensingConfiguration();

            // Reuses the platform and logger factory held by the setup, and selects
            // UseExternalContainer so the framework registers into the existing container instead
            // of creating its own.
            Framework.Setup(setup.Platform, setup.LoggerFactory)
                .WithDependencyContainer(setup, Framework.Options.UseExternalContainer)
                .WithBleSupport(new FilterConfigurationCollection(), null, false)
                .WithJ1939(new J1939Name(new byte[] { 0x01, 0x00, 0x80, 0x2B, 0x00, 0xFF, 0x00, 0x20 }), 0xDA, true)
                .WithProductDatabase(ServerType.APP_VIA_BLE)
                .WithLicensingServices(licensingConfiguration)
                .WithAuthentication(authenticationConfiguration)
                .WithServiceDiscovery()
                .WithUiFramework(options =>
                {
                    // These assemblies are the ones handed to the UI framework for lookup: this
                    // app, the UI framework itself, the spreader setup, the QR module and the
                    // calibration-aid module.
                    options.LookupAssemblies = new List<Assembly>
                    {
                        typeof(App).Assembly,
                        typeof(UiFrameworkConfig).Assembly,
                        typeof(MySpreaderSetup).Assembly,
                        typeof(QrSetup).Assembly,
                        typeof(CalibrationAidSetup).Assembly
                    };
                })
                .Apply();
        }
        
        private ILoggerFactory CreateLoggerFactory()
        {
            // NullLoggerFactory hands out loggers that discard every message, so all _logger calls
            // in this class produce no output.
            return new NullLoggerFactory();
        }
        
        private void StartServices()
        {
            try
            {
                // Resolving the lifecycle service here creates the singleton before the other
                // services start.
                var lifecycleService = Container.Resolve<IAppLifecycleService>();
                Container.Resolve<IReportService>().Initialize();
                // The null-conditional calls let startup continue if the container yields null for
                // these two services.
                Container.Resolve<INotificationManager>()?.Initialize();
                Container.Resolve<IDataMigrationService>()
                    ?.MigrateImperialSpreadSettings();
                // Start and Initialize return tasks that are not awaited, so StartServices returns
                // before they finish, and their failures do not reach the catch block below.
                Container.Resolve<IStatusSenderService>()
                    .Start().Ignore();

                Container.Resolve<IFeatureService>().Initialize().Ignore();

            }
            catch (Exception e)
            {
                // The extra properties record whether Container was null and the exception's Data,
                // to go with the crash report.
                var dict = new Dictionary<string, string>();
                dict.Add("container-null-check", (Container == null).ToString());
                dict.Add("exception-data", e.Data.ToString());
                // The error is sent to App Center only if crash reporting is enabled; the check is
                // asynchronous, so the report is sent from a continuation after StartServices has
                // returned.
                Crashes.IsEnabledAsync().ContinueWith((task) =>
                {
                    if (task.Result == true)
                    {
                        Crashes.TrackError(e, dict);
                    }
                });
            }
        }
    }
}
