/*
 * Carries one averaged SpreaderMonitoringValue for a tram line, the input that the persistence and
 * percentile services both consume.
 */
using System;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;

namespace SpreaderToolbox.ArgusXTOnline.TramLineDetection.Models
{
    public class TramLineAverageEventArgs : EventArgs
    {
        public SpreaderMonitoringValue Value { get; }

        public TramLineAverageEventArgs(SpreaderMonitoringValue value)
        {
            Value = value;
        }
    }
}
