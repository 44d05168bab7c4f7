/*
 * Carries the normalized median vector that TramLinePercentileService computes over recent tram
 * lines, also kept in its NormalizedPercentile property.
 */
using System;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Models;

namespace SpreaderToolbox.ArgusXTOnline.TramLineDetection.Models
{
    public class TramLinePercentileEventArgs : EventArgs
    {
        public MonitoringVector<Normalized> Percentile { get; }

        public TramLinePercentileEventArgs(MonitoringVector<Normalized> percentile)
        {
            Percentile = percentile;
        }
    }
}
