/*
 * A description with a Coordinate, used by HistoryElement and Weather.
 */
namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies
{
    public class Location
    {
        public string description { get; set; }
        public Coordinate coordinate { get; set; }
    }
}
