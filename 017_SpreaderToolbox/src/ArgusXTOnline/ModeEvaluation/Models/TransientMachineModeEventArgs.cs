/*
 * Wraps one freshly classified sample, before its mode has been agreed over several samples.
 */
using System;

namespace SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Models
{
    public class TransientMachineModeEventArgs : EventArgs
    {
        public StatefulSample Sample { get; }

        public TransientMachineModeEventArgs(StatefulSample sample)
        {
            Sample = sample;
        }
    }
}
