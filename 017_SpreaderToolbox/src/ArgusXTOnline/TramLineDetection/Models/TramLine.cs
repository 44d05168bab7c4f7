/*
 * Groups the samples of one tram line, copying them into a list at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SpreaderToolbox.ArgusXTOnline.Sampling.Models;

namespace SpreaderToolbox.ArgusXTOnline.TramLineDetection.Models
{
    public class TramLine
    {
        public TramLine(IEnumerable<SpreadingSample> samples)
        {
            Samples = samples.ToList();
        }

        public IReadOnlyList<SpreadingSample> Samples { get; }

        /// <summary>
        /// Recomputed on each access; Min and Max throw InvalidOperationException when Samples is
        /// empty.
        /// </summary>
        public DateTimeOffset TimeStart => Samples.Min(s => s.receivedAt);
        public DateTimeOffset TimeEnd => Samples.Max(s => s.receivedAt);
    }
}
