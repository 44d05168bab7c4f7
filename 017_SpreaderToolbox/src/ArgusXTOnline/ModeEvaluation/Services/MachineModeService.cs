/*
 * Confirms a machine working mode only after three queued classified samples agree, and resets
 * when a new active diary arrives. Each transient sample goes into a fixed-size queue of capacity
 * three; whenever the queue reports full, an evaluation runs that may update Current and raise
 * Received. Current changes only through evaluation or reset.
 */
using System.Linq;
using SpreaderToolbox.ArgusXTOnline.ActiveDiary.Models;
using SpreaderToolbox.ArgusXTOnline.Common.Data;
using SpreaderToolbox.ArgusXTOnline.Dataflow;
using SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Models;

namespace SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Services
{
    public class MachineModeService : IMachineModeService,
                                      ITransform<TransientMachineModeEventArgs, MachineModeEventArgs>,
                                      ITransform<ActiveDiaryEventArgs, MachineModeEventArgs>
    {
        const MachineWorkingMode DEFAULT_WORKING_MODE = MachineWorkingMode.UNKNOWN;

        public MachineWorkingMode Current { get; private set; } = MachineWorkingMode.UNKNOWN;

        public MachineModeEventArgs Transform(TransientMachineModeEventArgs input)
        {
            _machineModeSamples.Enqueue(input.Sample);

            if (_machineModeSamples.IsFull)
                return EvaluateMachineWorkingMode();

            return null;
        }

        readonly FixedSizeQueue<StatefulSample> _machineModeSamples
            = new FixedSizeQueue<StatefulSample>(capacity: 3);

        MachineModeEventArgs EvaluateMachineWorkingMode()
        {
            // The first queued sample's mode is the candidate; evaluation returns null if any
            // sample differs from it or if it already equals Current. E.g. SPREADING, SPREADING,
            // SPREADING with Current UNKNOWN sets Current to SPREADING and raises Received; a
            // further identical trio returns null.
            var referenceMode = _machineModeSamples.First().Mode;
            var allSamplesHaveReferenceMode = _machineModeSamples.Any(s => s.Mode != referenceMode);

            if (allSamplesHaveReferenceMode || Current == referenceMode)
                return null;

            Current = referenceMode;
            var args = new MachineModeEventArgs(referenceMode);
            Received?.Invoke(this, args);
            return args;
        }

        public event System.EventHandler<MachineModeEventArgs> Received;

        /// <summary>
        /// Clears the queue so samples from before the diary change cannot confirm a mode, and
        /// returns UNKNOWN without raising Received.
        /// </summary>
        public MachineModeEventArgs Transform(ActiveDiaryEventArgs input)
        {
            _machineModeSamples.Clear();
            Current = DEFAULT_WORKING_MODE;
            return new MachineModeEventArgs(Current);
        }
    }
}
