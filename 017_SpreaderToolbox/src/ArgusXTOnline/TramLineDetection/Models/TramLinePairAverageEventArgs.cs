/*
 * Event payload wrapping a normalized MonitoringVector, assigned once in the constructor and
 * exposed through a get-only property.
 */
using System;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Models;

namespace SpreaderToolbox.ArgusXTOnline.TramLineDetection.Models
{
    public class TramLinePairAverageEventArgs : EventArgs
    {
        public MonitoringVector<Normalized> Value { get; }

        public TramLinePairAverageEventArgs(MonitoringVector<Normalized> value)
        {
            Value = value;
        }
    }
}
