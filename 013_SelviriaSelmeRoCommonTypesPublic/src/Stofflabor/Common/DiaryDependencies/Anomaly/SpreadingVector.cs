/*
 * A width and an angle, serving as the delta in AnomalyByLane.
 */
namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies.Anomaly
{
    public class SpreadingVector
    {
        public double width { get; set; }
        public double angle { get; set; }
    }
}
