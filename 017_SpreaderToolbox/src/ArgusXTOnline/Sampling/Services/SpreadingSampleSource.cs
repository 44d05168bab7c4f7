/*
 * Turns a stream of individual telemetry signals into complete spreading samples. Each accepted
 * signal ticks its descriptor off a checklist built from ISampleDescriptorFrequencies. Once every
 * frequent descriptor has arrived, pending items that already have a value in the latest-value
 * lookup are ticked as well. A full checklist makes the factory build a sample from the lookup and
 * resets the checklist for the next round. Returning null means no sample is emitted for that
 * signal.
 */
using Selviria.IoM.AppFramework.Telemetry.Core.Description;
using Selviria.IoM.AppFramework.Telemetry.Core.Values;
using SpreaderToolbox.ArgusXTOnline.Dataflow;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Services;
using SpreaderToolbox.ArgusXTOnline.Sampling.Data;
using SpreaderToolbox.ArgusXTOnline.Sampling.Models;

namespace SpreaderToolbox.ArgusXTOnline.Sampling.Services
{
    public class SpreadingSampleSource : ISpreadingSampleSource, ITransform<SignalEventArgs, SampleEventArgs>
    {
        private readonly IOnlineMonitoringService _monitoringService;
        private readonly ILatestValueLookup _latestValueLookup;
        private readonly ISpreadingSampleFactory _spreadingSampleFactory;

        /// <summary>
        /// Mutable state carried across Transform calls; it is reset only when a sample is
        /// produced.
        /// </summary>
        private readonly ValueChecklist<IDescriptor> _checklist;

        public SpreadingSampleSource(
            IOnlineMonitoringService monitoringService,
            ILatestValueLookup latestValueLookup,
            ISpreadingSampleFactory spreadingSampleFactory,
            ISampleDescriptorFrequencies frequencies)
        {
            _monitoringService = monitoringService;
            _latestValueLookup = latestValueLookup;
            _spreadingSampleFactory = spreadingSampleFactory;
            _checklist = new ValueChecklist<IDescriptor>()
                .Frequent(frequencies.Frequent)
                .Infrequent(frequencies.Infrequent);
        }

        public SampleEventArgs Transform(SignalEventArgs input)
        {
            // While monitoring is off, signals are dropped without touching the checklist, so a
            // partly filled round resumes when monitoring is switched back on.
            if (!CanTransform() || !_checklist.Accepts(input.Descriptor))
                return null;

            _checklist.Check(input.Descriptor);

            if (_checklist.AllItemsChecked)
                return ChecklistCompleted();

            if (_checklist.AllFrequentItemsChecked)
                return TryAutocompleteChecklist();

            return null;
        }

        private SampleEventArgs TryAutocompleteChecklist()
        {
            foreach (var item in _checklist.PendingItems)
            {
                if (_latestValueLookup.Has(item))
                    _checklist.Check(item);
            }

            if (_checklist.AllItemsChecked)
                return ChecklistCompleted();

            return null;
        }

        private SampleEventArgs ChecklistCompleted()
        {
            _checklist.Clear();
            return new SampleEventArgs(_spreadingSampleFactory.BuildSampleFrom(_latestValueLookup));
        }

        private bool CanTransform() => _monitoringService.Settings.IsMonitoringEnabled;
    }
}
