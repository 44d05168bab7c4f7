/*
 * Wires the ArgusXT online services into a Prism IContainerRegistry as singletons, and collects in
 * Spec the timing, CAN message and threshold constants that the services read. The registration is
 * one fluent chain on the registry. Two steps in that chain pass arrays of instances resolved from
 * setup.Container: one of anomaly detectors and one of cyclic message providers. C# evaluates a
 * chained call's receiver before its arguments, so those Resolve calls run only after every
 * earlier registration in the chain. The services they resolve must therefore stay registered
 * above them.
 */
using System;
using Prism.Ioc;
using SpreaderToolbox.ArgusXTOnline.Communication.Services;
using SpreaderToolbox.ArgusXTOnline.ActiveDiary.Services;
using SpreaderToolbox.ArgusXTOnline.Extensions;
using SpreaderToolbox.ArgusXTOnline.Lifecycle.Services;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Services;
using SpreaderToolbox.ArgusXTOnline.MobileTest.Services;
using SpreaderToolbox.ArgusXTOnline.Sampling.Services;
using SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Services;
using SpreaderToolbox.ArgusXTOnline.TramLineDetection.Services;
using SpreaderToolbox.ArgusXTOnline.Alarm.Services;
using SpreaderToolbox.ArgusXTOnline.Drawing.Services;
using SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Services;
using SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Filter;

namespace SpreaderToolbox.ArgusXTOnline
{

    /// <summary>
    /// Entry point for service registration, written as an extension on Setup so it can sit inside
    /// a configuration chain.
    /// </summary>
    public static class DefaultSetup
    {

        /// <summary>
        /// Registers every service on the given registry and returns the same Setup instance, so
        /// further extension calls can follow it.
        /// </summary>
        public static Setup RegisterDefaultServices(this Setup setup, IContainerRegistry registry)
        {

            // Taken before the chain starts so the two enumerable registrations can resolve
            // singletons that are already registered; those instances are resolved during
            // registration rather than on first use.
            var container = setup.Container;

            /* Register the numerous services */
            // Local Services
            registry.RegisterSingleton<ISampleDescriptorFrequencies, SpreadingSampleDescriptorFrequencies>()

                // XT Services
                .RegisterSingleton<ITimeoutService, TimeoutService>()
                .RegisterSingleton<IOnlineMonitoringService, OnlineMonitoringService>()
                .RegisterSingleton<IMessageSender, CanMessageSender>()
                .RegisterSingleton<HeartbeatMessageService>()
                .RegisterSingleton<IDebugMessageService, DebugMessageService>()
                .RegisterSingleton<ISpreadingSampleFactory, SpreadingSampleFactory>()
                .RegisterSingleton<ISpreadingSampleSource, SpreadingSampleSource>()
                .RegisterSingleton<ITransientMachineModeService, TransientMachineModeService>()
                .RegisterSingleton<IMachineModeService, MachineModeService>()
                .RegisterSingleton<IStatefulSampleRepository, StatefulSampleRepository>()
                .RegisterSingleton<ITramLineDetectionService, TramLineDetectionService>()
                .RegisterSingleton<ITramLineAveragingService, TramLineAveragingService>()
                .RegisterSingleton<ITramLinePairAveragingService, TramLinePairAveragingService>()
                .RegisterSingleton<IPt1FilterService, Pt1FilterService>()
                .RegisterSingleton<IPt1PairFactory, Pt1PairFactory>()
                .RegisterSingleton<TramLinePersistenceService>()
                .RegisterSingleton<ITramLineReferenceAnomalyDetectionService, TramLineReferenceAnomalyDetectionService>()
                .RegisterSingleton<ITramLinePercentileService, TramLinePercentileService>()

                    .RegisterSingleton<ISpreadingTableAnomalyDetectionService, SpreadingTableAnomalyDetectionService>()
                    .RegisterSingleton<IReferenceCirclePainter, ReferenceCirclePainter>()
                    .RegisterSingleton<IReferenceAggregationService, ReferenceAggregationService>()
                .RegisterEnumerable<IAnomalyDetector>(new IAnomalyDetector[]
                {
                    container.Resolve<ITramLineReferenceAnomalyDetectionService>(),
                    container.Resolve<ISpreadingTableAnomalyDetectionService>()
                })

                .RegisterSingleton<IOverallAnomalyService, OverallAnomalyService>()
                .RegisterSingleton<IDialogFactory, AcrUserDialogsDialogFactory>()
                .RegisterSingleton<IAlarmDisplayService, AlarmDisplayService>()
                .RegisterSingleton<IMachineAlarmAcknowledgeReceiver, MachineAlarmAcknowledgeReceiver>()
                .RegisterSingleton<IMobileTestResultReceiver, MobileTestResultEventProxy>()
                .RegisterSingleton<IActiveDiaryReceiver, ActiveDiaryEventProxy>()
                .RegisterSingleton<IMachineMobileTestResultProcessed, MachineMobileTestResultProcessed>()
                .RegisterSingleton<ISendMobileTestResultToMachine, SendMobileTestResultToMachine>()
                .RegisterSingleton<IOnlineMonitoringStatusService, OnlineMonitoringStatusService>()
                .RegisterSingleton<IArgusXTLifecycleService, ArgusXTLifecycleService>()
                .RegisterSingleton<SpreadSettingIdSenderService>()
                .RegisterEnumerable<ICyclicMessageProvider>(new ICyclicMessageProvider[]
                {
                    container.Resolve<HeartbeatMessageService>(),
                    container.Resolve<IDebugMessageService>(),
                    container.Resolve<ISendMobileTestResultToMachine>()
                })
                .RegisterSingleton<CyclicSenderService>();

            return setup;
        }

    }

    /// <summary>
    /// Fixed protocol and algorithm parameters shared by the services;
    /// TRAMLINEDETECTION_NUMBER_OF_SAMPLES_TO_SKIP, for example, is read by
    /// TramLineDetectionService.
    /// </summary>
    public static class Spec
    {

        /// <summary>
        /// Base period of the cyclic sends: 1000 ms, i.e. one second.
        /// </summary>
        public static readonly TimeSpan CYCLIC_SEND_INTERVAL = TimeSpan.FromMilliseconds(1000);
        /// <summary>
        /// The settings and spread setting id intervals are 30000 ms each, thirty times the base
        /// cyclic period.
        /// </summary>
        public static readonly TimeSpan CYCLIC_SEND_ARGUSXT_SETTINGS_INTERVAL = TimeSpan.FromMilliseconds(30000);
        public static readonly TimeSpan CYCLIC_SEND_SPREADSETTING_ID_INTERVAL = TimeSpan.FromMilliseconds(30000);
        /// <summary>
        /// A 25 ms delay, much shorter than the one-second cyclic period.
        /// </summary>
        public static readonly TimeSpan CYCLIC_SEND_DELAY = TimeSpan.FromMilliseconds(25);

        /// <summary>
        /// Outgoing spreader identifier, held as a 32-bit unsigned value.
        /// </summary>
        public const uint MESSAGE_OUTGOING_SPREADER_IDENTIFIER = 0x1849A0DA;

        /// <summary>
        /// Multiplexer byte values, one per outgoing message kind as named; the heartbeat value
        /// 0x10 stands apart from the contiguous block 0x50 to 0x55.
        /// </summary>
        public const byte MESSAGE_OUTGOING_MULTIPLEXER_HEARTBEAT = 0x10;
        public const byte MESSAGE_OUTGOING_MULTIPLEXER_SPREADTESTRESULT = 0x40;
        public const byte MESSAGE_OUTGOING_MULTIPLEXER_CURRENTTRAMLINE = 0x50;
        public const byte MESSAGE_OUTGOING_MULTIPLEXER_TRAMLINEPAIRS = 0x51;
        public const byte MESSAGE_OUTGOING_MULTIPLEXER_ANOMALY_DETECTION_SPREADINGTABLE = 0x52;
        public const byte MESSAGE_OUTGOING_MULTIPLEXER_ARGUSXT_SETTINGS = 0x53;
        public const byte MESSAGE_OUTGOING_MULTIPLEXER_SPREAD_SETTING_ID = 0x54;
        public const byte MESSAGE_OUTGOING_MULTIPLEXER_EASY_CHECK_TIMESTAMP = 0x55;

        /// <summary>
        /// Incoming parameter group numbers (PGN): one for general messages and one for spreader
        /// messages.
        /// </summary>
        public const uint MESSAGE_INCOMING_GENERAL_PGN = 0x4A;
        public const uint MESSAGE_INCOMING_SPREADER_PGN = 0x49;

        public const int MACHINEMODEDETECTION_REQUIRED_SAMPLES_FOR_WORKMODECHANGE = 3;
        /// <summary>
        /// TramLineDetectionService uses this value twice: as the number of samples trimmed from
        /// each end of a tram line, and as the minimum count that must remain after trimming. A
        /// tram line therefore needs at least 15 spreading samples (5 + 5 + 5) to be reported.
        /// </summary>
        public const int TRAMLINEDETECTION_NUMBER_OF_SAMPLES_TO_SKIP = 5;

        public const int ANOMALYDETECTION_TRAMLINEREFERENCE_REQUIREDTRAMLINES = 3;
        public const int ANOMALYDETECTION_TRAMLINEREFERENCE_THRESHOLD = 3;
        public const int ANOMALYDETECTION_TRAMLINEREFERENCE_CORRECTIONOFFSETTRAMLINES = 2;

        /// <summary>
        /// The spreading table anomaly detection and the spread sample percentile both wait for 4
        /// tram lines, one more than the tram line reference detection needs.
        /// </summary>
        public const int ANOMALYDETECTION_SPREADINGTABLE_REQUIREDTRAMLINES = 4;

        public const int SPREAD_SAMPLE_PERCENTILE_REQUIREDTRAMLINES = 4;

        public const double ANOMALYDETECTION_SPREADINGTABLE_PERCENTILE = 0.5;

        /// <summary>
        /// The good threshold (10) lies below the poor threshold (16).
        /// </summary>
        public const double SPREADINGTABLE_REFERENCE_VKTHRESHOLD_GOOD = 10;
        public const double SPREADINGTABLE_REFERENCE_VKTHRESHOLD_POOR = 16;

        /// <summary>
        /// Declared static readonly rather than const, unlike its neighbours; it is a ushort count
        /// of 300 samples.
        /// </summary>
        public static readonly ushort ANOMALYDETECTION_SPREADINGTABLE_ALARM_REPETITION_DELAY_SAMPLE_AMOUNT = 300;

        /// <summary>
        /// Quality visualization limits: 50 tram lines and 10 working mode samples, with an axis
        /// intercept of 15 and a separate float intercept of 5 for the legend.
        /// </summary>
        public const int QUALITY_VISUALIZATION_TRAMLINES = 50;
        public const int QUALITY_VISUALIZATION_WORKING_MODE_SAMPLES = 10;
        public const int QUALITY_VISUALIZATION_AXIS_INTERCEPT = 15;
        public const float QUALITY_VISUALIZATION_AXIS_INTERCEPT_FOR_LEGEND = 5f;

    }
}
