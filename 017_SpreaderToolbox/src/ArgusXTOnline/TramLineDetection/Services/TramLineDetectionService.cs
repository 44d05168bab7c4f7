/*
 * Watches the stream of machine mode changes and, when spreading ends, cuts the samples of the
 * finished tram line out of the sample repository. A single flag records whether spreading has
 * been seen since the last completed tram line. UNKNOWN and MONITORINGBREAK leave that flag
 * untouched, so a break does not end a tram line. Transform returns null for every input except
 * the first other mode after spreading, which yields a TramLineDetectedEventArgs, or null if too
 * few samples remain.
 */
using System.Collections.Generic;
using System.Linq;
using Selviria.IoM.AppFramework.Core.Logging;
using SpreaderToolbox.ArgusXTOnline.Dataflow;
using SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Models;
using SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Services;
using SpreaderToolbox.ArgusXTOnline.Sampling.Models;
using SpreaderToolbox.ArgusXTOnline.TramLineDetection.Models;

namespace SpreaderToolbox.ArgusXTOnline.TramLineDetection.Services
{

    public class TramLineDetectionService : ITramLineDetectionService
    {

        private readonly IStatefulSampleRepository _sampleRepository;
        private readonly TaggedLogger _logger;

        /// <summary>
        /// Set by any SPREADING input and cleared only when a tram line is completed.
        /// </summary>
        private bool _currentlySpreading = false;

        public TramLineDetectionService(IStatefulSampleRepository sampleRepository,
                                        IIoMLogger logger)
        {
            _sampleRepository = sampleRepository;
            _logger = logger.WithTag("ArgusXT-online");
        }

        public TramLineDetectedEventArgs Transform(MachineModeEventArgs input)
        {

            if (input.Mode == MachineWorkingMode.UNKNOWN
                || input.Mode == MachineWorkingMode.MONITORINGBREAK)
            {
                return null;
            }

            if (input.Mode == MachineWorkingMode.SPREADING)
            {

                // Logs once per tram line: on the first SPREADING input after the flag was
                // cleared.
                if (!_currentlySpreading)
                {
                    _logger.Debug($"Now in mode '{input.Mode}', starting to track tram line");
                }

                _currentlySpreading = true;
                return null;
            }

            // A non-spreading mode with no spreading seen before it is ignored, so repeated
            // non-spreading modes never produce a tram line.
            if (!_currentlySpreading)
            {
                return null;
            }

            // Cleared before completing, so a tram line too short to report is still closed.
            _currentlySpreading = false;
            return CompleteTramLine();
        }

        private IList<SpreadingSample> FindSamplesForLatestTramLine()
        {

            // Skips entries up to the first SPREADING one in repository order, then takes the run
            // of SPREADING and MONITORINGBREAK entries from there. It drops the breaks, reverses
            // the order and trims five samples from each end; a run of 20 spreading samples yields
            // 10.
            return _sampleRepository
                 .SkipWhile(s => s.Mode != MachineWorkingMode.SPREADING)
                 .TakeWhile(s => s.Mode == MachineWorkingMode.SPREADING || s.Mode == MachineWorkingMode.MONITORINGBREAK)
                 .Where(s => s.Mode != MachineWorkingMode.MONITORINGBREAK)
                 .Reverse()
                 .Skip(Spec.TRAMLINEDETECTION_NUMBER_OF_SAMPLES_TO_SKIP)
                 .SkipLast(Spec.TRAMLINEDETECTION_NUMBER_OF_SAMPLES_TO_SKIP)
                 .Select(s => s.Sample)
                 .ToList();

        }

        private TramLineDetectedEventArgs CompleteTramLine()
        {

            var samples = FindSamplesForLatestTramLine();

            // At least five samples must remain after trimming, so the run needs 15 spreading
            // samples; with 14, only 4 remain and the tram line is dropped.
            if (samples.Count < Spec.TRAMLINEDETECTION_NUMBER_OF_SAMPLES_TO_SKIP)
            {

                _logger.Information(
                    $"Tram line finished with {samples.Count} only but required at least {Spec.TRAMLINEDETECTION_NUMBER_OF_SAMPLES_TO_SKIP}. Skipping this samples."
                );

                return null;
            }

            var tramLine = new TramLine(samples);
            _logger.Information($"Tram line finished with {samples.Count} samples.");

            return new TramLineDetectedEventArgs(tramLine);

        }

    }
}
