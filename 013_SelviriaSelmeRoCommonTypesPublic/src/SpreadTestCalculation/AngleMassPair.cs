/*
 * Holds one spread-test sample as an angle, a material mass and a time stamp, with angle served as
 * key and mass as value of IModify<double,double>. ModifyMass overwrites the mass in place.
 * NewWith leaves this pair unchanged and returns a new one, e.g. (angle 30, mass 2.5, time
 * 10).NewWith(4.0) gives (30, 4.0, 10).
 */
using Selviria.SelmeRo.CommonTypes.Public.Calculation;

namespace Selviria.SelmeRo.CommonTypes.Public.SpreadTestCalculation
{
    /// <summary>
    /// Represents a point in the 2D space with an angle position and mass of Material
    /// </summary>
    public class AngleMassPair : IModify<double,double>
    {
        public AngleMassPair(double angle, double mass, double timeStamp)
        {
            this.angle = angle;
            this.mass = mass;
            this.timeStamp = timeStamp;
        }

        public double timeStamp { get; }

        public double angle { get; } 

        public double mass { get; private set; }

        public void ModifyMass(double value1)
        {
            mass = value1;
        }

        public IModify<double, double> NewWith(double value2)
        {
            return new AngleMassPair(angle, value2, timeStamp);
        }

        public  double key { get=>angle ; }
        public  double value { get=> mass;}
    }
}
