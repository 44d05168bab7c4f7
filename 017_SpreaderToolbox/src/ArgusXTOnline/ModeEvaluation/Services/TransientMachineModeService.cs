/*
 * Classifies each incoming spreading sample into a working mode and wraps it for downstream
 * consumers. Transform calls WorkingModeFor, which tests the modes in a fixed order (spreading,
 * headland, monitoring break) and falls back to NONE. The shutter threshold is read from the
 * monitoring settings on every check, so a settings change applies from the next sample on.
 */
using SpreaderToolbox.ArgusXTOnline.Common.Conversion;
using SpreaderToolbox.ArgusXTOnline.Dataflow;
using SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Models;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Services;
using SpreaderToolbox.ArgusXTOnline.Sampling.Models;
using SpreaderToolbox.Services.Telemetry;
using Selviria.IoM.AppFramework.Core.Logging;

namespace SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Services
{
    public class TransientMachineModeService : ITransientMachineModeService,
                                               ITransform<SampleEventArgs, TransientMachineModeEventArgs>
    {
        /// <summary>
        /// Both disc speeds must exceed this for any mode other than NONE; a disc at exactly 450
        /// yields NONE.
        /// </summary>
        public const ushort DISC_SPEED_THRESHOLD_UMIN = 450;
        /// <summary>
        /// Compared after the MetersPerSecondToKilometersPerHour conversion; a result of exactly 1
        /// counts as not moving.
        /// </summary>
        public const ushort MACHINE_SPEED_THRESHOLD_KMH = 1;
        readonly IOnlineMonitoringService _monitoringService;
        readonly TaggedLogger _logger;

        public TransientMachineModeService(IOnlineMonitoringService monitoringService, IIoMLogger logger)
        {
            _monitoringService = monitoringService;
            _logger = logger.WithTag("ArgusXT-online");
        }

        float ThresholdShutterPosition => _monitoringService.Settings.ThresholdShutterPosition;

        public TransientMachineModeEventArgs Transform(SampleEventArgs input)
        {
            var mode = WorkingModeFor(input.SpreadingSample);
            var sample = new StatefulSample(input.SpreadingSample, mode);
            _logger.Debug($"Completed sample {sample}");
            return new TransientMachineModeEventArgs(sample);
        }

        /// <summary>
        /// Order matters: a moving sample with auto control off and shutters open fails the
        /// spreading and headland checks, then matches the second monitoring-break case.
        /// </summary>
        MachineWorkingMode WorkingModeFor(SpreadingSample sample)
        {
            if (IsModeSpreading(sample))
                return MachineWorkingMode.SPREADING;
            
            if (IsModeHeadland(sample))
                return MachineWorkingMode.HEADLAND;

            if (IsModeMonitoringBreak(sample))
                return MachineWorkingMode.MONITORINGBREAK;
            
            return MachineWorkingMode.NONE;
        }

        bool IsModeSpreading(SpreadingSample sample)
        {
            // Needs movement, both discs above threshold, auto control on both sides and both
            // shutters above the threshold; one closed shutter sends the sample to the later
            // checks.
            return sample.machineSpeed.MetersPerSecondToKilometersPerHour() > MACHINE_SPEED_THRESHOLD_KMH
                   && sample.spreaderDiscSpeedLeft > DISC_SPEED_THRESHOLD_UMIN
                   && sample.spreaderDiscSpeedRight > DISC_SPEED_THRESHOLD_UMIN
                   && sample.argusXTAutoControlLeft
                   && sample.argusXTAutoControlRight
                   && sample.shutterPositionLeft > ThresholdShutterPosition
                   && sample.shutterPositionRight > ThresholdShutterPosition;
        }

        bool IsModeMonitoringBreak(SpreadingSample sample)
        {
            // Machine not moving, discs spinning and both shutters at or below the threshold.
            var seenOnField = sample.machineSpeed.MetersPerSecondToKilometersPerHour() <= MACHINE_SPEED_THRESHOLD_KMH
                   && sample.spreaderDiscSpeedLeft > DISC_SPEED_THRESHOLD_UMIN
                   && sample.spreaderDiscSpeedRight > DISC_SPEED_THRESHOLD_UMIN
                   && sample.shutterPositionLeft <= ThresholdShutterPosition
                   && sample.shutterPositionRight <= ThresholdShutterPosition;

            // Either side not under auto control, discs spinning and at least one shutter above
            // the threshold; machine speed is not checked here.
            var transferredToXtBut595 = (!sample.argusXTAutoControlLeft || !sample.argusXTAutoControlRight)
                                         && sample.spreaderDiscSpeedLeft > DISC_SPEED_THRESHOLD_UMIN
                                         && sample.spreaderDiscSpeedRight > DISC_SPEED_THRESHOLD_UMIN
                                         && (sample.shutterPositionLeft > ThresholdShutterPosition || sample.shutterPositionRight > ThresholdShutterPosition);

            return seenOnField || transferredToXtBut595;
        }
        
        bool IsModeHeadland(SpreadingSample sample)
        {
            // Moving, discs spinning and both shutters at or below the threshold; auto control is
            // not checked, so it matches with or without it.
            return sample.machineSpeed.MetersPerSecondToKilometersPerHour() > MACHINE_SPEED_THRESHOLD_KMH
                   && sample.spreaderDiscSpeedLeft > DISC_SPEED_THRESHOLD_UMIN
                   && sample.spreaderDiscSpeedRight > DISC_SPEED_THRESHOLD_UMIN
                   && sample.shutterPositionLeft <= ThresholdShutterPosition
                   && sample.shutterPositionRight <= ThresholdShutterPosition;
        }
    }
}
