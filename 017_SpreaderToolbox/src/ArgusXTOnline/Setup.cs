/*
 * Builds and wires a message-passing pipeline out of services taken from a Prism container, then
 * starts a few services outside it. The constructor hands the container to a DataflowBuilder.
 * SetupDataflow asks that builder for blocks typed by a service type plus input and output message
 * types, then links them. Raw signal events move through sample extraction, machine mode, tram
 * line detection and averaging, percentiles and anomaly detection into alarm display, drawing and
 * status sinks. Alarm acknowledgements, mobile test results and active diary events enter through
 * their own receivers and fan into the same anomaly and status branches.
 */
using Selviria.IoM.AppFramework.Telemetry.Core.Values;
using SpreaderToolbox.ArgusXTOnline.Communication.Services;
using SpreaderToolbox.ArgusXTOnline.Dataflow;
using Prism.Ioc;
using SpreaderToolbox.ArgusXTOnline.Sampling.Models;
using SpreaderToolbox.ArgusXTOnline.Sampling.Services;
using SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Models;
using SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Services;
using SpreaderToolbox.ArgusXTOnline.TramLineDetection.Models;
using SpreaderToolbox.ArgusXTOnline.TramLineDetection.Services;
using SpreaderToolbox.ArgusXTOnline.ActiveDiary.Models;
using SpreaderToolbox.ArgusXTOnline.ActiveDiary.Services;
using SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Models;
using SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Services;
using SpreaderToolbox.ArgusXTOnline.Alarm.Models;
using SpreaderToolbox.ArgusXTOnline.Alarm.Services;
using SpreaderToolbox.ArgusXTOnline.Drawing.Models;
using SpreaderToolbox.ArgusXTOnline.Drawing.Services;
using SpreaderToolbox.ArgusXTOnline.MobileTest.Models;
using SpreaderToolbox.ArgusXTOnline.MobileTest.Services;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Services;

namespace SpreaderToolbox.ArgusXTOnline
{
    public class Setup
    {
        /// <summary>
        /// Single builder shared by every block request in SetupDataflow, so all blocks of one
        /// pipeline come from the same builder instance.
        /// </summary>
        private readonly DataflowBuilder _builder;

        public Setup(IContainerProvider container)
        {
            // Must stay before the builder is created: the builder is given the Container
            // property, which would still be null if these two lines were swapped.
            Container = container;
            _builder = new DataflowBuilder(Container);
        }

        /// <summary>
        /// Same provider the builder resolves services from; StartServices resolves its services
        /// from it too.
        /// </summary>
        public IContainerProvider Container { get; }

        /// <summary>
        /// Dataflow setup
        /// </summary>
        /// Here the dataflow is created and the individual processing blocks initialized
        /// by parsing the type objects
        /// (...) allocate one center block for each interface type
        /// (...) connect each receiver method (sink) of the service to the corresponding dataflow block
        /// (...) connect each method of each service to the corresponding dataflow source blocks
        /// (...) linking is done by the dataflow kind, so only the underlying type counts 
        ///
        /// <returns></returns>
        public DataflowPorts SetupDataflow()
        {
            // An ordinary local named underscore, not a discard, because it is declared with var;
            // it only shortens the long chain of builder calls below.
            var _ = _builder;

            /// receivers
            var signalEventArgsReceiver = _.Receiver<ISignalSource, SignalEventArgs>();
            // Two receivers produce AcknowledgeAlarmEventArgs from different service types. Both
            // are later broadcast to the same tram line reference and spreading table anomaly
            // transforms, so an acknowledgement from either source reaches both detectors.
            var machineAlarmAcknowledgeReceiver = _.Receiver<IMachineAlarmAcknowledgeReceiver, AcknowledgeAlarmEventArgs>();
            var machineAlarmDisplayReceiver = _.Receiver<IAlarmDisplayService, AcknowledgeAlarmEventArgs>();
            var machineMobileTestResultReceiver = _.Receiver<IMobileTestResultReceiver, MobileTestResultArgs>();
            var machineActiveDiaryReceiver = _.Receiver<IActiveDiaryReceiver, ActiveDiaryEventArgs>();
            
            /// transformers
            var inputDynamicReferenceSignalsQueue = new System.Threading.Tasks.Dataflow.BufferBlock<SignalEventArgs>();

            // Fed from the BufferBlock just above, not directly from the signal receiver. That
            // buffer is also returned as the pipeline's input port, so external code can post
            // SignalEventArgs into the same queue the receiver fills.
            var sampleSource = _.Transform<ISpreadingSampleSource, SignalEventArgs, SampleEventArgs>();
            // Gets the same SampleEventArgs as machineModeSource through the broadcast in the
            // linking chain.
            var rotationalValuesHandler = _.Sink<ITimeoutService, SampleEventArgs>();
            var machineModeSource = _.Transform<ITransientMachineModeService, SampleEventArgs, TransientMachineModeEventArgs>();
            // The same repository type gets two sinks because each block takes one input type: one
            // for transient machine modes and one for active diary events.
            var statefulSampleHandler = _.Sink<IStatefulSampleRepository, TransientMachineModeEventArgs>();
            var statefulSampleHandlerActiveDiary = _.Sink<IStatefulSampleRepository, ActiveDiaryEventArgs>();
            // Turns transient machine mode events into MachineModeEventArgs. Its output feeds tram
            // line detection, reference aggregation and the monitoring status sink, while the raw
            // transient modes also go to other branches.
            var debouncedMachineModeSource = _.Transform<IMachineModeService, TransientMachineModeEventArgs, MachineModeEventArgs>();
            var activeDairyDebouncedMachineModeSource = _.Transform<IMachineModeService, ActiveDiaryEventArgs, MachineModeEventArgs>();
            var tramLineDetection = _.Transform<ITramLineDetectionService, MachineModeEventArgs, TramLineDetectedEventArgs>();
            var tramLineAveragingService = _.Transform<ITramLineAveragingService, TramLineDetectedEventArgs, TramLineAverageEventArgs>();
            // Registered by the concrete class rather than an interface, with the same input and
            // output type. It sits between the tram line averaging and its consumers, so pair
            // averaging and percentiles receive the events this block passes on rather than the
            // averaging output directly.
            var tramLinePersistenceService = _.Transform<TramLinePersistenceService, TramLineAverageEventArgs, TramLineAverageEventArgs>();
            var tramLinePairAveragingService = _.Transform<ITramLinePairAveragingService, TramLineAverageEventArgs, TramLinePairAverageEventArgs>();
            var activeDiaryTramLinePairAveragingService = _.Transform<ITramLinePairAveragingService, ActiveDiaryEventArgs, TramLinePairAverageEventArgs>();
            var tramLineReferenceAnomalyDetectionFromTramlinePairAverage = _.Transform<ITramLineReferenceAnomalyDetectionService, TramLinePairAverageEventArgs, AnomalyEventArgs>();
            var tramLineReferenceAnomalyDetectionFromAcknowledgeAlarm = _.Transform<ITramLineReferenceAnomalyDetectionService, AcknowledgeAlarmEventArgs, AnomalyEventArgs>();
            var tramLineReferenceAnomalyDetectionFromMobileTestResult = _.Transform<ITramLineReferenceAnomalyDetectionService, MobileTestResultArgs, AnomalyEventArgs>();
            var tramLineReferenceAnomalyDetectionFromActiveDiary = _.Transform<ITramLineReferenceAnomalyDetectionService, ActiveDiaryEventArgs, AnomalyEventArgs>();
            // Merge point for the tram line reference anomaly transforms from pair averages,
            // acknowledgements and mobile test results before they reach overallAnomalyService.
            var tramLineReferenceAnomalyDetectionFromActiveDiaryAnomaly = _.DistinctUntilChanged<AnomalyEventArgs>();
            var tramLinesPercentileService = _.Transform<ITramLinePercentileService, TramLineAverageEventArgs, TramLinePercentileEventArgs>();
            var spreadingTableAnomalyDetectionFromTramlinePercentile = _.Transform<ISpreadingTableAnomalyDetectionService, TramLinePercentileEventArgs, AnomalyEventArgs>();
            var spreadingTableAnomalyDetectionFromTramlinePercentileAcknowledgeAlarm = _.Transform<ISpreadingTableAnomalyDetectionService, AcknowledgeAlarmEventArgs, AnomalyEventArgs>();
            var spreadingTableAnomalyDetectionFromTramlinePercentileMobileTestResult = _.Transform<ISpreadingTableAnomalyDetectionService, MobileTestResultArgs, AnomalyEventArgs>();
            var spreadingTableAnomalyDetectionFromTramlinePercentileActiveDiaryResult = _.Transform<ISpreadingTableAnomalyDetectionService, ActiveDiaryEventArgs, AnomalyEventArgs>();
            var activeDiaryOverallAnomalyService = _.Transform<IOverallAnomalyService, ActiveDiaryEventArgs, AnomalyEventArgs>();
            // Merge point for the spreading table anomaly transforms from percentiles, transient
            // machine modes, acknowledgements and mobile test results, ahead of
            // overallAnomalyService.
            var overallAnomalyFilter = _.DistinctUntilChanged<AnomalyEventArgs>();
            var spreadingTableAnomalyDetectionFromTransientMachineMode = _.Transform<ISpreadingTableAnomalyDetectionService, TransientMachineModeEventArgs, AnomalyEventArgs>();
            // Takes and emits AnomalyEventArgs and is fed by both merge blocks. Its output is
            // broadcast to the alarm display and the anomaly status sink.
            var overallAnomalyService = _.Transform<IOverallAnomalyService, AnomalyEventArgs, AnomalyEventArgs>();
            // Also handed out as the second port in the returned DataflowPorts.
            var anomalyDisplay = _.Sink<IAlarmDisplayService, AnomalyEventArgs>();

            // Three aggregation transforms with different triggers (transient mode, debounced
            // mode, tram line percentile) all produce ReferenceAggregationArgs and are merged
            // below.
            var referencePixelAggregationFromMode = _.Transform<IReferenceAggregationService, TransientMachineModeEventArgs, ReferenceAggregationArgs>();
            var referencePixelAggregationFromMachineMode = _.Transform<IReferenceAggregationService, MachineModeEventArgs, ReferenceAggregationArgs>();
            var referencePixelAggregationFromTramLinePercentile = _.Transform<IReferenceAggregationService, TramLinePercentileEventArgs, ReferenceAggregationArgs>();


            // Every aggregation result passes through this one block before reaching the painter,
            // so all three triggers share a single path to drawing.
            var referencePixelAggregationFilter = _.DistinctUntilChanged<ReferenceAggregationArgs>();
            // The only consumer of the aggregation merge block.
            var drawingServiceMachineMode = _.Sink<IReferenceCirclePainter, ReferenceAggregationArgs>();

            // Linked straight to sendActiveDiaryResultToMachine with no transform in between.
            var machineMobileTestResultProcessedReceiver = _.Receiver<IMachineMobileTestResultProcessed, MobileTestResultProcessedEventArgs>();
            // ISendMobileTestResultToMachine gets two sinks with different input types, because
            // each block accepts one message type.
            var sendMobileTestResultToMachine = _.Sink<ISendMobileTestResultToMachine, MobileTestResultArgs>();
            // Takes processed mobile test results, so it is bound to a different receiver method
            // of the service than the sink above.
            var sendActiveDiaryResultToMachine = _.Sink<ISendMobileTestResultToMachine, MobileTestResultProcessedEventArgs>();
            
            /// sinks
            var onlineMonitoringStatusReception = _.Sink<IOnlineMonitoringStatusService, MachineModeEventArgs>();
            // The status service needs one sink per message type. This one and the three below
            // receive pair averages, anomalies, active diary events and mobile test results.
            var onlineMonitoringStatusReceptionTramlineDetection = _.Sink<IOnlineMonitoringStatusService, TramLinePairAverageEventArgs>();
            var onlineMonitoringStatusReceptionAnomalyDetection = _.Sink<IOnlineMonitoringStatusService, AnomalyEventArgs>();
            var onlineMonitoringStatusReceptionActiveDiary = _.Sink<IOnlineMonitoringStatusService, ActiveDiaryEventArgs>();
            var onlineMonitoringStatusReceptionMobileTestResult = _.Sink<IOnlineMonitoringStatusService, MobileTestResultArgs>();


            /// linking the dataflow by the types of incoming/outgoing events
            _
                // dynamic reference signal source
                .Link(signalEventArgsReceiver, inputDynamicReferenceSignalsQueue)
                .Link(inputDynamicReferenceSignalsQueue, sampleSource)
                .Broadcast<SampleEventArgs>(sampleSource, rotationalValuesHandler, machineModeSource)
                .Broadcast<TransientMachineModeEventArgs>(machineModeSource, statefulSampleHandler, debouncedMachineModeSource, referencePixelAggregationFromMode, spreadingTableAnomalyDetectionFromTransientMachineMode)
                .Broadcast<MachineModeEventArgs>(debouncedMachineModeSource, tramLineDetection, referencePixelAggregationFromMachineMode, onlineMonitoringStatusReception)
                
                .Link(tramLineDetection, tramLineAveragingService)
                .Link(tramLineAveragingService, tramLinePersistenceService)
                .Broadcast<AnomalyEventArgs>(overallAnomalyService, anomalyDisplay, onlineMonitoringStatusReceptionAnomalyDetection)
                
                /// calculation of the tram line average
                .Broadcast<TramLineAverageEventArgs>(tramLinePersistenceService, tramLinePairAveragingService, tramLinesPercentileService)
                
                /// calculation of the tram lines percentile
                .Broadcast<TramLinePercentileEventArgs>(tramLinesPercentileService, spreadingTableAnomalyDetectionFromTramlinePercentile, referencePixelAggregationFromTramLinePercentile)
                .Link(spreadingTableAnomalyDetectionFromTramlinePercentile, overallAnomalyFilter)
                .Link(spreadingTableAnomalyDetectionFromTransientMachineMode, overallAnomalyFilter)
                .Link(spreadingTableAnomalyDetectionFromTramlinePercentileAcknowledgeAlarm, overallAnomalyFilter)
                .Link(spreadingTableAnomalyDetectionFromTramlinePercentileMobileTestResult, overallAnomalyFilter)
                .Link(overallAnomalyFilter, overallAnomalyService)
                
                /// calculation of the tram line pair average
                .Broadcast<TramLinePairAverageEventArgs>(tramLinePairAveragingService, tramLineReferenceAnomalyDetectionFromTramlinePairAverage, onlineMonitoringStatusReceptionTramlineDetection)
                .Link(tramLineReferenceAnomalyDetectionFromTramlinePairAverage, tramLineReferenceAnomalyDetectionFromActiveDiaryAnomaly)
                .Link(tramLineReferenceAnomalyDetectionFromAcknowledgeAlarm, tramLineReferenceAnomalyDetectionFromActiveDiaryAnomaly)
                .Link(tramLineReferenceAnomalyDetectionFromMobileTestResult, tramLineReferenceAnomalyDetectionFromActiveDiaryAnomaly)
                .Link(tramLineReferenceAnomalyDetectionFromActiveDiaryAnomaly, overallAnomalyService)
                
                .Broadcast<AcknowledgeAlarmEventArgs>(machineAlarmAcknowledgeReceiver, tramLineReferenceAnomalyDetectionFromAcknowledgeAlarm, spreadingTableAnomalyDetectionFromTramlinePercentileAcknowledgeAlarm)
                .Broadcast<AcknowledgeAlarmEventArgs>(machineAlarmDisplayReceiver, tramLineReferenceAnomalyDetectionFromAcknowledgeAlarm, spreadingTableAnomalyDetectionFromTramlinePercentileAcknowledgeAlarm)
                .Link(referencePixelAggregationFromMode, referencePixelAggregationFilter)
                .Link(referencePixelAggregationFromMachineMode, referencePixelAggregationFilter)
                .Link(referencePixelAggregationFromTramLinePercentile, referencePixelAggregationFilter)
                .Link(referencePixelAggregationFilter, drawingServiceMachineMode)
                .Broadcast<ActiveDiaryEventArgs>(
                    machineActiveDiaryReceiver, 
                    statefulSampleHandlerActiveDiary,
                    activeDairyDebouncedMachineModeSource,
                    activeDiaryTramLinePairAveragingService,
                    tramLineReferenceAnomalyDetectionFromActiveDiary,
                    spreadingTableAnomalyDetectionFromTramlinePercentileActiveDiaryResult,
                    activeDiaryOverallAnomalyService,
                    onlineMonitoringStatusReceptionActiveDiary)
                .Broadcast<MobileTestResultArgs>(
                    machineMobileTestResultReceiver, 
                    tramLineReferenceAnomalyDetectionFromMobileTestResult,
                    spreadingTableAnomalyDetectionFromTramlinePercentileMobileTestResult,
                    sendMobileTestResultToMachine, 
                    onlineMonitoringStatusReceptionMobileTestResult)
                .Link(machineMobileTestResultProcessedReceiver, sendActiveDiaryResultToMachine)
                ;
            // Only the input queue and the anomaly display block are exposed. Every other block
            // stays reachable only through the links made above, so new inputs must enter through
            // this buffer or one of the receivers.
            return new DataflowPorts(
                inputDynamicReferenceSignalsQueue,
                anomalyDisplay
            );
        }

        /// <summary>
        /// Each resolved instance is discarded, so these calls matter only for what resolving does,
        /// such as constructing the service through the container.
        /// </summary>
        public void StartServices()
        {
            Container.Resolve<ILatestValueLookup>();    
            // Also used as a receiver type in SetupDataflow; whether this gives the same instance
            // depends on how the type is registered in the container.
            Container.Resolve<IMachineAlarmAcknowledgeReceiver>();
            Container.Resolve<CyclicSenderService>();
            Container.Resolve<SpreadSettingIdSenderService>();
        }
    }
}
