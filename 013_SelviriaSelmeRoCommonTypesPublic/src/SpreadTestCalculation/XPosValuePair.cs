/*
 * Read-only pair of an x position and a mass.
 */
using Selviria.SelmeRo.CommonTypes.Public.Calculation;

namespace Selviria.SelmeRo.CommonTypes.Public.SpreadTestCalculation
{
    public class XPosValuePair
    {
        public XPosValuePair(double xPos, double mass)
        {
            this.xPos = xPos;
            this.mass = mass;
        }

        public double xPos { get; }
        public double mass { get; }

        /// <summary>
        /// Uses current-culture number formatting. For example, xPos 2.5 and mass 10 give
        /// "x=&gt;2.5 mass=&gt;10", or "x=&gt;2,5 mass=&gt;10" under a comma-decimal culture.
        /// </summary>
        public override string ToString()
        {
            return $"x=>{xPos} mass=>{mass}";
        }
    }
}
