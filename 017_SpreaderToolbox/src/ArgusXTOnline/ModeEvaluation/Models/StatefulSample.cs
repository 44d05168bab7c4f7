/*
 * Pairs a spreading sample with the working mode it was classified as; ToString prints the mode
 * followed by the sample.
 */
using SpreaderToolbox.ArgusXTOnline.Sampling.Models;

namespace SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Models
{
    public class StatefulSample
    {
        public SpreadingSample Sample { get; }
        public MachineWorkingMode Mode { get; }

        public StatefulSample(SpreadingSample sample, MachineWorkingMode mode)
        {
            Sample = sample;
            Mode = mode;
        }

        public override string ToString()
        {
            return $"{Mode} {Sample}";
        }
    }
}
