/*
 * Keeps the most recent mobile test result as a pending message and hands it to the cyclic sender
 * on every cycle until an acknowledgment arrives. Posting a result builds the message, replacing
 * any earlier pending one; posting a processed notification clears it; CreateMessages yields it
 * while it exists. _pendingMessage is the only state shared between the two sinks and the message
 * provider.
 */
using System.Collections.Generic;
using Selviria.IoM.AppFramework.Telemetry.Core.Values;
using SpreaderToolbox.ArgusXTOnline.Communication.Models;
using SpreaderToolbox.ArgusXTOnline.Communication.Services;
using SpreaderToolbox.ArgusXTOnline.Dataflow;
using SpreaderToolbox.Services.Telemetry;
using SpreaderToolbox.ArgusXTOnline.MobileTest.Models;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Services;
using SpreaderToolbox.Models.EventArguments;
using SpreaderToolbox.Models.Intern.ArgusXt;
using Selviria.IoM.AppFramework.Core.Logging;

namespace SpreaderToolbox.ArgusXTOnline.MobileTest.Services
{
    public class SendMobileTestResultToMachine : ISendMobileTestResultToMachine,
                                                 ISink<MobileTestResultArgs>,
                                                 ISink<MobileTestResultProcessedEventArgs>,
                                                 ICyclicMessageProvider
    {
        readonly IOnlineMonitoringService _onlineMonitoringService;
        readonly TaggedLogger _logger;
        /// <summary>
        /// Null means nothing to send; set by the result Post and cleared by the acknowledgment
        /// Post.
        /// </summary>
        IMessage _pendingMessage;

        public SendMobileTestResultToMachine(IOnlineMonitoringService onlineMonitoringService, IIoMLogger logger)
        {
            _onlineMonitoringService = onlineMonitoringService;
            _logger = logger.WithTag("ArgusXT-online");
        }

        public void Post(MobileTestResultArgs input)
        {
            var args = input.Args;
            _logger.Information($"Sending mobile test results to the machine: {args}");
            
            // Read when the result arrives, so a later settings change does not alter a message
            // already pending.
            var shouldMonitor = _onlineMonitoringService.Settings.IsMonitoringEnabled;
            // With monitoring off, both change fields carry the descriptor's parse maximum instead
            // of the reported change; the real changes are sent only when monitoring is on.
            var resultingDiscSpeed = shouldMonitor 
                                   ? (short) args.resultingDiscSpeedChange 
                                   : SpreaderDescriptor.XTonResultChangeDiscSpeed.ParseInstruction.MaxValue;
            
            var resultingThrowDirection = shouldMonitor 
                                        ? (short) args.resultingThrowingDirectionChange
                                        : SpreaderDescriptor.XTonResultChangeThrowingDirection.ParseInstruction.MaxValue;
            
            _pendingMessage = new MobileTestResultMessage((float) args.value0, (float) args.value1, 
                                                          (float) args.value2, (float) args.value3,
                                                          args.persisted, ToTypeOfTestRig(args.source),
                                                          shouldMonitor,
                                                          resultingDiscSpeed, resultingThrowDirection);
        }

        public void Post(MobileTestResultProcessedEventArgs input)
        {
            _logger.Information("Machine acknowledged mobile test results. Stop sending results");
            _pendingMessage = null;
        }

        /// <summary>
        /// Yields zero or one message per call; the same instance is returned each cycle until it
        /// is cleared.
        /// </summary>
        public IEnumerable<IMessage> CreateMessages()
        {
            if (_pendingMessage != null)
                yield return _pendingMessage;
        }

        /// <summary>
        /// EasyCheck maps to 1; every other source maps to 0.
        /// </summary>
        static byte ToTypeOfTestRig(QualitySource source)
        {
            return (byte) (source == QualitySource.EasyCheck ? 1 : 0);
        }
    }
}
