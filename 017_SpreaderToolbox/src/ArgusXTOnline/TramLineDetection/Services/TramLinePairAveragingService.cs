/*
 * Averages the last two tram lines that the diary returns into one normalized monitoring vector,
 * feeds that average into the PT1 filter and stores the filter's value back in the diary. Both
 * public Transform overloads and the constructor end in the same private Transform, which re-reads
 * the diary instead of using its input. A diary change first clears LatestAverageValue. When a
 * pair is available, the result is raised through Received and also returned, and
 * LatestAverageValue keeps the last average.
 */
using SpreaderToolbox.ArgusXTOnline.ActiveDiary.Models;
using SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Services;
using SpreaderToolbox.ArgusXTOnline.Common.Extensions;
using SpreaderToolbox.ArgusXTOnline.Extensions;
using SpreaderToolbox.ArgusXTOnline.Dataflow;
using SpreaderToolbox.ArgusXTOnline.TramLineDetection.Models;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Models;
using Selviria.IoM.AppFramework.Core.InterfaceTemplates;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using SpreaderToolbox.DependencyServices.StateServiceInterface;
using System;
using Selviria.IoM.AppFramework.Core.Logging;

namespace SpreaderToolbox.ArgusXTOnline.TramLineDetection.Services
{

    public class TramLinePairAveragingService : ITramLinePairAveragingService
    {

        private readonly IDiaryAccessor _diaryAccessor;
        private readonly IPt1FilterService _filterService;
        private readonly TaggedLogger _logger;

        /// <summary>
        /// Null until a pair has been averaged, and reset to null on a diary change; it stays null
        /// if the new diary then holds fewer than two tram lines.
        /// </summary>
        public MonitoringVector<Normalized>? LatestAverageValue { get; private set; }

        public TramLinePairAveragingService(IDiaryAccessor diaryAccessor,
                                            IPt1FilterService filterService,
                                            IIoMLogger logger)
        {

            _diaryAccessor = diaryAccessor;
            _filterService = filterService;
            _logger = logger.WithTag("ArgusXT-online");

            // Primes the filter and LatestAverageValue from whatever the diary already holds;
            // Received cannot have subscribers yet at this point, so no one is notified.
            Transform();

        }

        public event EventHandler<TramLinePairAverageEventArgs> Received;

        /// <summary>
        /// The input is ignored; the pair is read from the diary again.
        /// </summary>
        public TramLinePairAverageEventArgs Transform(TramLineAverageEventArgs input) {
            return Transform();
        }

        public TramLinePairAverageEventArgs Transform(ActiveDiaryEventArgs input)
        {
            LatestAverageValue = null;
            return Transform();
        }

        private TramLinePairAverageEventArgs Transform() {

            var lastTwoTramLines = _diaryAccessor.ReadTramLinesSafe();
            var length = lastTwoTramLines.Length;

            // Fewer than two stored tram lines gives null without touching the filter.
            if (length < 2)
            {
                return null;
            }

            // The last element is treated as the current tram line and the one before it as the
            // previous one.
            return CalculateAverages(lastTwoTramLines[length - 1], lastTwoTramLines[length - 2]);

        }

        private void UpdatePt1Filter(MonitoringVector<Normalized> vector)
        {
            // Update runs before the store, so the diary receives a filter value that already
            // includes this average.
            _filterService.Update(vector);
            _diaryAccessor.TryStorePT1Value(_filterService.CurrentValue);
        }

        private TramLinePairAverageEventArgs CalculateAverages(SpreaderMonitoringValue currentTramLine, 
                                                               SpreaderMonitoringValue previousTramLine) {

            // A null entry in the pair ends the calculation before the filter or
            // LatestAverageValue can change.
            if (currentTramLine is null || previousTramLine is null) {
                return null;
            }

            var currentVector = MonitoringVector.FromValues(currentTramLine);
            var previousVector = MonitoringVector.FromValues(previousTramLine);
            // Plain mean of the two vectors. Every call that finds a pair feeds the filter, so
            // repeated calls on the same diary contents feed the same average again.
            var average = (currentVector + previousVector) / 2f;

            UpdatePt1Filter(average);

            var filterValue = _filterService.CurrentValue;

            _logger.Debug($"Tram line averages are {average}. Updated PT1 filter to {filterValue}");

            LatestAverageValue = average;

            var args = new TramLinePairAverageEventArgs(average);
            Received?.Invoke(this, args);

            return args;

        }

    }
}
