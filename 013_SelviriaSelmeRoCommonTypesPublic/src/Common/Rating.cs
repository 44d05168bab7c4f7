/*
 * Pairs a string key with an optional numeric rating.
 */
namespace Selviria.SelmeRo.CommonTypes.Public.Common
{
    public class Rating
    {
        public string key { get; set; }
        public double? rating { get; set; }
    }
}
