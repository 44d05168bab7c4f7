/*
 * Builds on a MySpreaderSetup, whose state is handed to the base constructor, by registering the
 * app's services and navigable pages and then starting optional subsystems. Setup stores the
 * chosen options and always registers the core services and pages. It adds mandatory update,
 * synchronization and MQTT registrations only for the flags that are set. DoApply reads the same
 * stored flags to resolve and start those subsystems, so Setup has to run before DoApply. Setup
 * returns the instance so the two steps can be chained.
 */
using System;
using Selviria.IoM.AppFramework.Core.IoC;
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Services;
using MQTTnet;
using MQTTnet.Diagnostics.Logger;
using Nito.AsyncEx;
using Plugin.LatestVersion;
using Plugin.LatestVersion.Abstractions;
using SpreaderToolbox.API.Authentication;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Core.Services.Favorites;
using SpreaderToolbox.Core.Setup;
using SpreaderToolbox.Core.XmlParser;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.Logging;
using SpreaderToolbox.MQTT;
using SpreaderToolbox.MQTT.Messages;
using SpreaderToolbox.Synchronization;
using SpreaderToolbox.Views;
using SpreaderToolbox.Views.MachineProfileFolder;
using SpreaderToolbox.Views.MaterialFolder;
using SpreaderToolbox.Views.DiaryFolder;
using SpreaderToolbox.Views.DiaryFolder.CalibrationtestFolder;
using SpreaderToolbox.Views.OptimizationFolder;
using SpreaderToolbox.Views.OptimizationFolder.CameraFolder;
using SpreaderToolbox.Views.OptimizationFolder.CalibrationAidFolder;
using SpreaderToolbox.Views.HistoryFolder;
using SpreaderToolbox.ViewModels;
using SpreaderToolbox.ViewModels.MachineProfileFolder;
using SpreaderToolbox.ViewModels.SettingsFolder;
using SpreaderToolbox.ViewModels.UserFolder;
using Xamarin.Forms;
using MandatoryUpdateRestService = SpreaderToolbox.MandatoryUpdates.MandatoryUpdateRestService;
using MandatoryUpdateService = SpreaderToolbox.MandatoryUpdates.MandatoryUpdateService;
using IMandatoryUpdateRestService = SpreaderToolbox.MandatoryUpdates.IMandatoryUpdateRestService;
using IMandatoryUpdateService = SpreaderToolbox.MandatoryUpdates.IMandatoryUpdateService;
using BluetoothEstablishConnectionPage = SpreaderToolbox.Views.BluetoothFolder.BluetoothEstablishConnectionPage;
using BluetoothPage = SpreaderToolbox.Views.BluetoothFolder.BluetoothPage;
using ContactPage = SpreaderToolbox.Views.ContactPage;
using CustomMasterDetailPage = SpreaderToolbox.Views.CustomMasterDetailPage;
using DisclaimerPage = SpreaderToolbox.Views.DisclaimerPage;
using FeatureDescriptionsPage = SpreaderToolbox.Views.SettingsFolder.FeatureDescriptionsPage;
using LicensesPage = SpreaderToolbox.Views.UserFolder.LicensesPage;
using AccountDetailsPage = SpreaderToolbox.Views.UserFolder.AccountDetailsPage;
using SettingsPage = SpreaderToolbox.Views.SettingsFolder.SettingsPage;
using SpreadTableSettingsPage = SpreaderToolbox.Views.SettingsFolder.SpreadTableSettingsPage;
using SelectCurrentEnvironmentPage = SpreaderToolbox.Views.SettingsFolder.SelectCurrentEnvironmentPage;
using WhatsNewPage = SpreaderToolbox.Views.SettingsFolder.WhatsNewPage;
using HomePage = SpreaderToolbox.Views.HomePage;
using LoginPage = SpreaderToolbox.Views.LoginPage;
using IInstallationIdProvider = SpreaderToolbox.Services.IInstallationIdProvider;
using Xamarin.Essentials.Implementation;
using Xamarin.Essentials.Interfaces;
using LegalTextPage = SpreaderToolbox.Views.SystemFolder.LegalTextPage;

namespace SpreaderToolbox.Setup
{
    public partial class SpreaderToolboxSetup : MySpreaderSetup
    {
        /// <summary>
        /// Bit flags that can be combined: MQTT is 1, MANDATORY_UPDATE is 2 and SYNCHRONIZATION is
        /// 4, so ALL is 7 and fits the byte base type.
        /// </summary>
        [Flags]
        public enum SetupOptions : byte
        {
            NONE = 0,
            MQTT = 1 << 0,
            MANDATORY_UPDATE = 1 << 1,
            SYNCHRONIZATION = 1 << 2,
            ALL = MQTT | MANDATORY_UPDATE | SYNCHRONIZATION
        }
        
        /// <summary>
        /// Stays NONE until Setup assigns it; in that case DoApply starts none of the optional
        /// subsystems.
        /// </summary>
        private SetupOptions _options;

        internal SpreaderToolboxSetup(MySpreaderSetup setup) : base(setup)
        {
        }

        internal SpreaderToolboxSetup Setup(SetupOptions options)
        {
            // Stored first, so that DoApply later tests exactly the flags that decided the
            // registrations below.
            _options = options;
            RegisterSingleton<IReportService, ReportService>();
            RegisterSingleton<IXmlParserService, XmlParserService>();
            RegisterSingleton<IBulletinParsingService, BulletinParsingService>();
            RegisterSingleton<ICultureInfoService, CultureInfoService>();
            // PropertyService is registered for both IAccessTokenStorage and IPropertyService in
            // one call.
            RegisterManySingleton(typeof(PropertyService), typeof(IAccessTokenStorage), typeof(IPropertyService));
            RegisterSingleton<IFavoritesRepository, FavoritesRepository>();
            SetupNavigationViewModels();

            // Each flag is tested on its own. For example, options = MQTT | SYNCHRONIZATION is 5,
            // which lacks bit 2, so the mandatory update registrations are skipped while
            // synchronization and MQTT are registered.
            if (options.HasFlag(SetupOptions.MANDATORY_UPDATE))
            {
                SetupMandatoryUpdate();
            }

            if (options.HasFlag(SetupOptions.SYNCHRONIZATION))
            {
                SetupSynchronization();
            }

            if (options.HasFlag(SetupOptions.MQTT))
            {
                SetupMqtt();
            }

            return this;
        }

        protected override void DoApply()
        {
            // The base setup is applied before any of the optional services below is resolved.
            base.DoApply();

            // Ignore from Nito.AsyncEx discards the version check task, so DoApply returns without
            // waiting for the endpoint call or the dialog.
            if (_options.HasFlag(SetupOptions.MANDATORY_UPDATE))
            {
                // fire & forget
                Resolve<IMandatoryUpdateService>().RequestVersionCheckFromEndpointAndShowDialog().Ignore();
            }

            if (_options.HasFlag(SetupOptions.SYNCHRONIZATION))
            {
                // trigger synchronization, nothing else to do here...
                Resolve<IDailyCheckSynchronization>();
                // The resolved instances are not stored here, so these calls are made only for the
                // effect of building the services.
                Resolve<IBasicSynchronization>();
                Resolve<IMachineProfileSynchronization>();
                Resolve<ISyncErrorHandlingService>();
                // Legacy database migration is attempted only after the other synchronization
                // services have been resolved.
                Resolve<ILegacySyncBridge>().TryMigrateLegacyDatabase();
            }

            if (_options.HasFlag(SetupOptions.MQTT))
            {
                // Starts the connection service that SetupMqtt registered. The same flag guards
                // both, so this resolve is not attempted when SetupMqtt was skipped.
                Resolve<IMqttConnectionService>().Start();
            }
        }

        /// <summary>
        /// In the shown code IVersionTracking is registered only here, and BasicNavigationService
        /// needs it in its constructor to read the current app version.
        /// </summary>
        private void SetupMandatoryUpdate()
        {
            RegisterSingleton<IMandatoryUpdateRestService, MandatoryUpdateRestService>();
            RegisterSingleton<IMandatoryUpdateService, MandatoryUpdateService>();
            // The factory hands back CrossLatestVersion.Current whenever ILatestVersion is
            // resolved, rather than an instance built by the container.
            RegisterFactory<ILatestVersion>((_) => CrossLatestVersion.Current);
            RegisterSingleton<IVersionTracking, VersionTrackingImplementation>();
        }

        private void SetupMqtt()
        {
            // The connection string is built at resolve time from the installation id and the
            // endpoint server and port, so both must be resolvable when the MQTT service first
            // needs it.
            RegisterFactory<IMqttConnectionString>((p) =>
            {
                var installationId = p.Resolve<IInstallationIdProvider>().InstallationId;
                var endpointConfig = p.Resolve<EndpointConfiguration>();
                return new MqttTlsConnectionString(endpointConfig.Server, endpointConfig.Port, installationId);
            });

            RegisterSingleton<IMqttNetLogger, MqttLogger>();
            // Each MqttClientFactory is built with the registered MqttLogger, so clients created
            // from it report through that logger.
            RegisterFactory<MqttClientFactory>(p => new MqttClientFactory(p.Resolve<IMqttNetLogger>()));
            RegisterSingleton<IMessageParser, JsonMessageParser>();
            RegisterSingleton<IMessageFormatter, JsonMessageFormatter>();
            RegisterSingleton<IMqttConnectionService, MqttConnectionService>();
            RegisterSingleton<IMqttMessageCache, MqttMessageCache>();
        }

        /// <summary>
        /// The one-type form registers a page with no view model given; the two-type form pairs the
        /// page with the named view model.
        /// </summary>
        private void SetupNavigationViewModels()
        {
            // NavigationPage, CustomMasterDetailPage, HomePage, DisclaimerPage and LoginPage
            // registered here are the segments of the paths BasicNavigationService navigates to,
            // such as /CustomMasterDetailPage/NavigationPage/HomePage.
            RegisterForNavigation<NavigationPage>();
            RegisterForNavigation<CustomMasterDetailPage>();
            RegisterForNavigation<BetaAppStartPage, BetaAppStartViewModel>();
            RegisterForNavigation<SelectCurrentEnvironmentPage, SelectCurrentEnvironmentViewModel>();
            RegisterForNavigation<HomePage>();

            // settings
            RegisterForNavigation<SettingsPage>();
            RegisterForNavigation<ContactPage>();
            RegisterForNavigation<DisclaimerPage>();
            RegisterForNavigation<LegalTextPage>();
            RegisterForNavigation<FeatureDescriptionsPage>();
            RegisterForNavigation<BluetoothPage>();
            RegisterForNavigation<BluetoothEstablishConnectionPage>();
            RegisterForNavigation<SpreaderToolbox.Views.BluetoothFolder.UserProfilePage>();
            RegisterForNavigation<SpreaderToolbox.Views.BluetoothFolder.RechtlichePage>();

            RegisterForNavigation<SpreadTableSettingsPage, SpreadTableSettingsPageViewModel>();
            RegisterForNavigation<AccountDetailsPage>();
            RegisterForNavigation<LicensesPage>();

            // Master data machine profiles
            RegisterForNavigation<MachineOverviewPage>();
            RegisterForNavigation<SerialNumberPage>();
            RegisterForNavigation<MachineProfileMachineTypePage>();
            RegisterForNavigation<MachineProfileSpreadDiscSelection>();
            // Fully qualified names select these page types from
            // SpreaderToolbox.Views.MachineProfileFolder explicitly.
            RegisterForNavigation<
                SpreaderToolbox.Views.MachineProfileFolder.MachineProfileWorkingWidthPage>();
            RegisterForNavigation<
                SpreaderToolbox.Views.MachineProfileFolder.MachineProfileBoundarySpreadSystem>();
            RegisterForNavigation<MachineProfileFeaturesPage>();

            RegisterForNavigation<EditMachineOverviewPage>();
            RegisterForNavigation<EditMachineProfilePage>();
            RegisterForNavigation<EditSpreadDiscsPage>();
            RegisterForNavigation<EditWorkingWidthsPage>();
            RegisterForNavigation<EditFeaturesPage>();
            RegisterForNavigation<EditNotePage>();
            RegisterForNavigation<
                SpreaderToolbox.Views.MachineProfileFolder.EditBoundarySpreadSystemPage>();

            // Master data material profiles
            RegisterForNavigation<MaterialChooserPage>();
            RegisterForNavigation<SearchPage>();
            RegisterForNavigation<EasyMixPage>();
            RegisterForNavigation<MaterialOverviewPage>();

            // Scattering
            RegisterForNavigation<SpreadSettingPage>();
            RegisterForNavigation<DiaryOverviewPage>();
            RegisterForNavigation<DiaryPage>();
            RegisterForNavigation<EasycheckPhotoPage>();
            RegisterForNavigation<TrichterPage>();
            RegisterForNavigation<CalibrationTestPage>();
            RegisterForNavigation<MeasurementPage>();
            RegisterForNavigation<ImagePage>();
            RegisterForNavigation<EasyMixOverviewPage>();

            RegisterForNavigation<ChooseOptimizationPage>();
            // The online monitoring status, config and legend pages come from the
            // ArgusXTOnline.Monitoring namespaces, and each is paired with its own view model
            // type.
            RegisterForNavigation<SpreaderToolbox.ArgusXTOnline.Monitoring.Views.OnlineMonitoringStatusPage, SpreaderToolbox.ArgusXTOnline.Monitoring.ViewModels.OnlineMonitoringStatusPageViewModel>();
            RegisterForNavigation<SpreaderToolbox.ArgusXTOnline.Monitoring.Views.OnlineMonitoringConfigPage, SpreaderToolbox.ArgusXTOnline.Monitoring.ViewModels.OnlineMonitoringConfigPageViewModel>();
            RegisterForNavigation<SpreaderToolbox.ArgusXTOnline.Monitoring.Views.OnlineMonitoringLegendPage, SpreaderToolbox.ArgusXTOnline.Monitoring.ViewModels.OnlineMonitoringLegendPageViewModel>();

            RegisterForNavigation<
                    SpreaderToolbox.Views.OptimizationFolder.CalibrationAidFolder.CalibrationAidOperationSelectionPage>();
            RegisterForNavigation<DiaryHistoryPage>();
            RegisterForNavigation<ArgusXTSpreadSettingsPage, 
                SpreaderToolbox.ViewModels.HistoryFolder.ArgusXTSpreadSettings.ArgusXTSpreadSettingsPageViewModel>();
            RegisterForNavigation<CameraBasePage>();

            // CalibrationAidService
            RegisterForNavigation<CalibrationAidFurtherInformationPage>();
            RegisterForNavigation<CalibrationAidOpeningVersionPage>();
            RegisterForNavigation<CalibrationAidSearchForTerminalPage>();
            RegisterForNavigation<CalibrationAidEnterCalibrationFactorPage>();
            RegisterForNavigation<CalibrationAidBucketVolumePage>();
            RegisterForNavigation<CalibrationAidTimerPage>();
            RegisterForNavigation<CalibrationAidTimerSuccessPage>();
            RegisterForNavigation<CalibrationAidResultPage>();

            // User
            RegisterForNavigation<LoginPage, LoginPageViewModel>();
            RegisterForNavigation<ProfileMenuPopupPage>();
            RegisterForNavigation<EnterMachineNumberPage, EnterMachineNumberPageViewModel>();
            RegisterForNavigation<WhatsNewPage, WhatsNewPageViewModel>();
        }
    }
}
