/*
 * Recomputes the median of the most recent tram-line averages stored in the diary and exposes it
 * as a normalized MonitoringVector. Each call reads at most the last four entries and asks
 * XtHelper.CalcPercentile for the 0.50 percentile. On success it stores the vector in
 * NormalizedPercentile and returns it as event args. On failure it logs a warning and returns
 * null, leaving the previous value in place.
 */
using System.Collections.Generic;
using Selviria.IoM.AppFramework.Core.Logging;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using SpreaderToolbox.ArgusXTOnline.Dataflow;
using SpreaderToolbox.ArgusXTOnline.Extensions;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Models;
using SpreaderToolbox.ArgusXTOnline.TramLineDetection.Models;
using SpreaderToolbox.DependencyServices.StateServiceInterface;
using SpreaderToolbox.Models.Intern.ArgusXt;

namespace SpreaderToolbox.ArgusXTOnline.TramLineDetection.Services
{
    public class TramLinePercentileService : ITramLinePercentileService, ITransform<TramLineAverageEventArgs, TramLinePercentileEventArgs>
    {
        private readonly IDiaryAccessor _diaryAccessor;
        private readonly TaggedLogger _logger;

        public TramLinePercentileService(IDiaryAccessor diaryAccessor, IIoMLogger logger)
        {
            _diaryAccessor = diaryAccessor;
            _logger = logger.WithTag("ArgusXT-online");
            // Run once at construction so that a median from tram lines already in the diary is
            // available before any new average arrives.
            Transform();
        }

        public MonitoringVector<Normalized> NormalizedPercentile { get; private set; }

        public TramLinePercentileEventArgs Transform(TramLineAverageEventArgs input)
        {
            // The incoming average serves only as a trigger; it affects the result only once it
            // has been written to the diary, which TramLinePersistenceService does.
            return Transform();
        }

        private TramLinePercentileEventArgs Transform()
        {
            if (!TryCalculatePercentile(_diaryAccessor.ReadTramLinesSafe().TakeLastSafe(4), out var percentile))
            {
                _logger.Warning("Can't calculate tram line percentile as there aren't enough tram lines yet");
                return null;
            }

            NormalizedPercentile = percentile;
            _logger.Debug($"Tram line percentile is {NormalizedPercentile.Angle}° and {NormalizedPercentile.Width}°");
            return new TramLinePercentileEventArgs(NormalizedPercentile);
        }

        private static bool TryCalculatePercentile(IEnumerable<SpreaderMonitoringValue> tramlines,
            out MonitoringVector<Normalized> result)
        {
            var percentile = XtHelper.CalcPercentile(tramlines, 0.50);
            if (percentile == null)
            {
                result = MonitoringVector<Normalized>.ZERO;
                return false;
            }

            result = MonitoringVector.FromValues(percentile);
            return true;
        }
    }
}
