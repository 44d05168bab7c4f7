/*
 * Wraps one SpreadingSample as event data, assigned once in the constructor and read-only
 * afterwards.
 */
using System;

namespace SpreaderToolbox.ArgusXTOnline.Sampling.Models
{
    public class SampleEventArgs : EventArgs
    {
        public SpreadingSample SpreadingSample { get; }

        public SampleEventArgs(SpreadingSample spreadingSample)
        {
            SpreadingSample = spreadingSample;
        }
    }
}
