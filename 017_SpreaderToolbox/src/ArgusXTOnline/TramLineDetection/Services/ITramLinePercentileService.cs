/*
 * Transforms tram-line averages into percentile events and exposes the current normalized
 * percentile vector.
 */
using Selviria.IoM.AppFramework.Core.InterfaceTemplates;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Models;
using SpreaderToolbox.ArgusXTOnline.TramLineDetection.Models;
using SpreaderToolbox.ArgusXTOnline.Dataflow;

namespace SpreaderToolbox.ArgusXTOnline.TramLineDetection.Services
{
    public interface ITramLinePercentileService : ITransform<TramLineAverageEventArgs, TramLinePercentileEventArgs>
    {
        MonitoringVector<Normalized> NormalizedPercentile { get; }
    }
}
