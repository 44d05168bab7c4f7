/*
 * Distance and mass pair, read-only after construction, usable wherever IModify<double, double> is
 * expected. Key and value alias distance and mass but are ignored by JSON, so only distance and
 * mass are serialized.
 */
using Selviria.SelmeRo.CommonTypes.Public.Calculation;
using Newtonsoft.Json;

namespace Selviria.SelmeRo.CommonTypes.Public.SpreadTestCalculation
{
    public class DistanceMassPair : IModify<double, double> 
    {
        readonly double _key;
        readonly double _value;

        public DistanceMassPair(double distance, double mass)
        {
            _key = distance;
            _value = mass;
        }

        public double distance => _key;
        public double mass => _value;
        [JsonIgnore]
        public double key => _key;
        [JsonIgnore]
        public double value => _value;

        /// <summary>
        /// Keeps the distance and replaces the mass.
        /// </summary>
        public IModify<double, double> NewWith(double value1)
        {
            return new DistanceMassPair(distance, value1);
        }
     }
}
