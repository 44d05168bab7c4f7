/*
 * Keeps a bounded history of classified samples, newest at the end of the list, and enumerates it
 * newest first through InvertedLinkedListIterator. Samples arrive through the transient-mode sink,
 * and a new active diary empties the history.
 */
using System.Collections;
using System.Collections.Generic;
using SpreaderToolbox.ArgusXTOnline.ActiveDiary.Models;
using SpreaderToolbox.ArgusXTOnline.Common.Conversion;
using SpreaderToolbox.ArgusXTOnline.Dataflow;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Services;
using SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Models;
using SpreaderToolbox.ArgusXTOnline.Sampling.Models;
using SpreaderToolbox.Services.Telemetry;

namespace SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Services
{
    public class StatefulSampleRepository : IStatefulSampleRepository,
                                            ISink<TransientMachineModeEventArgs>, ISink<ActiveDiaryEventArgs>
    {
        const int MAX_CAPACITY = 3600;

        readonly LinkedList<StatefulSample> _samples = new LinkedList<StatefulSample>();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public IEnumerator<StatefulSample> GetEnumerator() => new InvertedLinkedListIterator<StatefulSample>(_samples.Last);

        /// <summary>
        /// The oldest sample is dropped once the count reaches MAX_CAPACITY, so after each Store
        /// the list holds at most 3599 samples.
        /// </summary>
        public void Store(StatefulSample sample)
        {
            _samples.AddLast(sample);
            if (_samples.Count >= MAX_CAPACITY)
                _samples.RemoveFirst();
        }

        public void Post(TransientMachineModeEventArgs input) => Store(input.Sample);

        public void Post(ActiveDiaryEventArgs input) => _samples.Clear();
    }
}
