/*
 * Describes an anomaly against a spreading reference by its type, a tolerance radius and the
 * distance from that reference, all non-nullable.
 */
namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies.Anomaly
{
    public class AnomalyByReference
    {
        public SpreadingReferenceType spreadingReferenceType { get; set; }
        public double toleranceRadius { get; set; }
        public double distanceFromReference { get; set; }
    }
}
