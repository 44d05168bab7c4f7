/*
 * The pair-averaging stage turns tram-line averages into pair averages, and also reacts to
 * active-diary events with the same output type. It exposes the most recent average as a nullable
 * normalized vector.
 */
using Selviria.IoM.AppFramework.Core.InterfaceTemplates;
using SpreaderToolbox.ArgusXTOnline.ActiveDiary.Models;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Models;
using SpreaderToolbox.ArgusXTOnline.TramLineDetection.Models;
using SpreaderToolbox.ArgusXTOnline.Dataflow;

namespace SpreaderToolbox.ArgusXTOnline.TramLineDetection.Services
{
    public interface ITramLinePairAveragingService : IReceiver<TramLinePairAverageEventArgs>
        , ITransform<TramLineAverageEventArgs, TramLinePairAverageEventArgs> 
        , ITransform<ActiveDiaryEventArgs, TramLinePairAverageEventArgs>
    {
        /// <summary>
        /// Nullable, so readers must handle the case where no average value is held.
        /// </summary>
        MonitoringVector<Normalized>? LatestAverageValue { get; }
    }
}
