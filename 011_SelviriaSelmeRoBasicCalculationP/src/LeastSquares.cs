/*
 * Holds a straight line y = m*x + b as an immutable value and evaluates it in either direction.
 * Two lines are equal only when slope and intercept match exactly. The equation prints as text,
 * with both numbers formatted alike by the chosen overload.
 */
using System;

namespace Selviria.SelmeRo.BasicCalculation.Public
{
    public struct LeastSquares
    {
        public double m { get; }
        public double b { get; }

        public LeastSquares(double m, double b)
        {
            this.m = m;
            this.b = b;
        }

        public double Solve(double x)
        {
            return (this.m * x) + this.b;
        }
        /// <summary>
        /// Inverts Solve; for example, with m = 2, b = 1 and y = 5 this returns 2. When m is 0,
        /// double division yields infinity or NaN instead of throwing.
        /// </summary>
        public double SolveForX(double y)
        {
            return (y - this.b) / this.m;
        }

        public static bool operator ==(LeastSquares lhs, LeastSquares rhs)
        {
            return (lhs.m == rhs.m) && (lhs.b == rhs.b);
        }

        public static bool operator !=(LeastSquares lhs, LeastSquares rhs)
        {
            return !(lhs == rhs);
        }

        public override bool Equals(object obj)
        {
            return (obj is LeastSquares) && (this == (LeastSquares)obj);
        }

        public override int GetHashCode()
        {
            // XOR of the parts makes swapped lines, such as m = 1, b = 2 and m = 2, b = 1, hash
            // alike.
            return m.GetHashCode() ^ b.GetHashCode();
        }

        static string Format(string m, string b)
        {
            return $"y = ({m} * x) + {b}";
        }

        /// <summary>
        /// Invariant culture keeps output machine-independent, so m = 2, b = 0.5 prints "y = (2 *
        /// x) + 0.5"; a negative b shows as "+ -3".
        /// </summary>
        public override string ToString()
        {
            return Format(
                m.ToString(System.Globalization.CultureInfo.InvariantCulture),
                b.ToString(System.Globalization.CultureInfo.InvariantCulture)
            );
        }

        public string ToString(IFormatProvider provider)
        {
            return Format(
                m.ToString(provider),
                b.ToString(provider)
            );
        }

        /// <summary>
        /// Without a provider, both numbers follow the current culture.
        /// </summary>
        public string ToString(string format)
        {
            return Format(
                m.ToString(format),
                b.ToString(format)
            );
        }


        public string ToString(string format, IFormatProvider provider)
        {
            return Format(
                m.ToString(format, provider),
                b.ToString(format, provider)
            );
        }
    }
}
