/*
 * Holds a metric working width plus optional metric and imperial display values. It performs no
 * conversion itself.
 */
namespace Selviria.SelmeRo.CommonTypes.Public.Common
{
    public class MetricImperialWorkingWidthConverter
    {
        public double metricValue { get; set; }
        public double? metricDisplayValue { get; set; }
        public double? imperialDisplayValue { get; set; }
    }
}
