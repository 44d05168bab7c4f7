/*
 * Represents a point in the plane as a complex number, with east as the real part and north as the
 * imaginary part, so that point arithmetic, rotations and angles all come from
 * System.Numerics.Complex. Each operator combines the wrapped values and returns a new instance;
 * the wrapped value itself never changes.
 */
using System;
using System.Numerics;

namespace Selviria.SelmeRo.CommonTypes.Public.SpreadTestCalculation
{
    public class Coordinate
    {
         private readonly Complex _complexCoordinate;
         
         public static Coordinate operator +(Coordinate c1, Coordinate c2) {
            return new Coordinate(c1.ToComplex()+c2.ToComplex());
         }

         public static Coordinate operator -(Coordinate c1, Coordinate c2)
         {
            return new Coordinate(c1.ToComplex() - c2.ToComplex());
         }
         
         public static Coordinate operator *(Coordinate c1, Coordinate c2)
         {
            // Multiplying by a unit coordinate from Rotationswinkel rotates a point about the
            // origin, e.g. (1,0) times angle π/2 gives about (0,1).
            return new Coordinate(c1.ToComplex() * c2.ToComplex());
         }
         
         public static Coordinate operator /(Coordinate c1, Coordinate c2)
         {
            return new Coordinate(c1.ToComplex() / c2.ToComplex());
         }

         /// <summary>
         /// Builds a coordinate of magnitude 1 at the given angle in radians, for use as a rotation
         /// factor.
         /// </summary>
         public static Coordinate Rotationswinkel(double drehWinkel)
         {
            return new Coordinate(Complex.FromPolarCoordinates(1, drehWinkel));
         }
         
         public static double DrehWinkel(Coordinate c1, Coordinate c2)
         {
            var differenzVektor = c2 - c1;
            // Angle of c2 seen from c1, counterclockwise from east, in (-π, π]; e.g. c1=(0,0),
            // c2=(0,1) gives π/2.
            return differenzVektor.ToComplex().Phase;
         }

        public Coordinate(Complex complex)
         {
            _complexCoordinate = complex;
         }
         
        public Coordinate(double eastX, double northY)
        {
            _complexCoordinate = new Complex(eastX, northY);
        }
        
        public double eastX => _complexCoordinate.Real;
        public double northY => _complexCoordinate.Imaginary;
        
        public double phase => _complexCoordinate.Phase;
        public double magnitude => _complexCoordinate.Magnitude;
        
         public Complex ToComplex()
         {
            return _complexCoordinate;
         }

         public static Coordinate FromPolarCoordinates(double distance, double phase)
         {
            return new Coordinate(Complex.FromPolarCoordinates(distance, phase));
         }

         public override int GetHashCode()
         {
            return northY.GetHashCode()+eastX.GetHashCode();
         }

         public bool Equals(Coordinate other)
         {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            
            // Points within 0.001 on both axes count as equal, e.g. (1.0,2.0) and (1.0005,2.0).
            return Math.Abs(northY-other.northY) < 0.001 && Math.Abs(eastX-other.eastX) < 0.001;
         }
         
         public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact runtime type, so a subclass instance never equals a base
            // instance.
            if (obj.GetType() != GetType()) return false;
            return Equals((Coordinate) obj);
        }
    }
}
