/*
 * Holds a straight line y = m * x + b as an immutable value and evaluates it in either direction.
 * It also compares two lines by exact equality of both coefficients and renders the equation as
 * text with a chosen numeric format and culture.
 */
using System;
using System.Globalization;

namespace Selviria.SelmeRo.BasicCalculation
{
    /// <summary>
    /// m * x + b = y
    /// </summary>
    public struct LeastSquares
    {
        /// <summary>
        /// Slope
        /// </summary>
        public double m { get; }
        /// <summary>
        /// Y Intercept
        /// </summary>
        public double b { get; }

        public LeastSquares(double m, double b)
        {
            this.m = m;
            this.b = b;
        }

        /// <summary>
        /// To get y
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public double Solve(double x)
        {
            return (m * x) + b;
        }
        /// <summary>
        /// To get x
        /// </summary>
        /// <param name="y"></param>
        /// <returns></returns>
        public double SolveForX(double y)
        {
            // Inverse of Solve: with m = 2 and b = 1, y = 5 gives (5 - 1) / 2 = 2. A zero slope
            // yields infinity or NaN from the double division.
            return (y - b) / m;
        }

        public static bool operator ==(LeastSquares lhs, LeastSquares rhs)
        {
            // Exact floating-point comparison, so lines differing only by rounding are unequal.
            return lhs.m == rhs.m && lhs.b == rhs.b;
        }
        public static bool operator !=(LeastSquares lhs, LeastSquares rhs)
        {
            return !(lhs == rhs);
        }

        public override bool Equals(object obj)
        {
            return obj is LeastSquares && this == (LeastSquares)obj;
        }
        public override int GetHashCode()
        {
            return m.GetHashCode() ^ b.GetHashCode();
        }

        private static string Format(string m, string b)
        {
            // b follows a fixed plus sign, so b = -3 prints as "+ -3".
            return "y = (" + m + " * x) + " + b;
        }

        public override string ToString()
        {
            // Invariant culture makes the default text, e.g. "y = (2.5 * x) + 1", independent of
            // the current culture.
            var invariant = CultureInfo.InvariantCulture;
            return Format(
                m.ToString(invariant),
                b.ToString(invariant));
        }
        public string ToString(IFormatProvider provider)
        {
            return Format(
                m.ToString(provider),
                b.ToString(provider));
        }
        public string ToString(string format)
        {
            return Format(
                m.ToString(format),
                b.ToString(format));
        }
        public string ToString(string format, IFormatProvider provider)
        {
            return Format(
                m.ToString(format, provider),
                b.ToString(format, provider));
        }
    }
}
