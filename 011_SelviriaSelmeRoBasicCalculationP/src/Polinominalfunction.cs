/*
 * Turns a polynomial written as text into a delegate that evaluates it for a given x. The
 * constructor parses the string once and stores the result in calculateFunc, which callers then
 * invoke as often as they like. Splitting on 'x' decides the degree, and each branch parses one
 * coefficient per piece, from the highest power first, ending with the constant term.
 */
using System;
using System.Globalization;


namespace Selviria.SelmeRo.BasicCalculation.Public
{
    public class PolinominalFunction
    {
        public PolinominalFunction(string polinominalFunction)
        {
            SetRadiusFunction(polinominalFunction);
        }

        private void SetRadiusFunction(string polinominalFunction)
        {
            // Spaces are dropped and commas turned into dots, so "1,5" reads as 1.5 under the
            // invariant culture. Splitting on 'x' gives one piece per power plus the trailing
            // constant, so the piece count minus one is the degree.
            var temp = polinominalFunction.Replace(" ", "").Replace(",", ".").Split('x');
            if (temp.Length == 2)
            {
                // The first piece loses its first two characters before the leading coefficient is
                // read, and the last piece is parsed whole as the constant.
                var a = double.Parse(temp[0].Substring(2), NumberFormatInfo.InvariantInfo);
                var d = double.Parse(temp[1], NumberFormatInfo.InvariantInfo);
                calculateFunc = x => a * x + d;
            }
            else if (temp.Length == 3)
            {
                var a = double.Parse(temp[0].Substring(2), NumberFormatInfo.InvariantInfo);
                // Middle pieces lose the single character right after each 'x', so each exponent
                // must be exactly one character: "y=2x2+3x+1" splits into "y=2", "2+3", "+1",
                // giving a=2, b=3, d=1 and thus 2x²+3x+1.
                var b = double.Parse(temp[1].Substring(1), NumberFormatInfo.InvariantInfo);
                var d = double.Parse(temp[2], NumberFormatInfo.InvariantInfo);
                calculateFunc = x => a * Math.Pow(x, 2) + b * x + d;
            }
            else if (temp.Length == 4)
            {
                var a = double.Parse(temp[0].Substring(2), NumberFormatInfo.InvariantInfo);
                var b = double.Parse(temp[1].Substring(1), NumberFormatInfo.InvariantInfo);
                var c = double.Parse(temp[2].Substring(1), NumberFormatInfo.InvariantInfo);
                var d = double.Parse(temp[3], NumberFormatInfo.InvariantInfo);
                calculateFunc = x => a * Math.Pow(x, 3) + b * Math.Pow(x, 2) + c * x + d;
            }
            else if (temp.Length == 5)
            {
                var a = double.Parse(temp[0].Substring(2), NumberFormatInfo.InvariantInfo);
                var b = double.Parse(temp[1].Substring(1), NumberFormatInfo.InvariantInfo);
                var c = double.Parse(temp[2].Substring(1), NumberFormatInfo.InvariantInfo);
                var e = double.Parse(temp[3].Substring(1), NumberFormatInfo.InvariantInfo);
                var d = double.Parse(temp[4], NumberFormatInfo.InvariantInfo);
                // Letters here do not follow power order: e is the linear coefficient and d
                // remains the constant.
                calculateFunc = x => a * Math.Pow(x, 4) + b * Math.Pow(x, 3) + c * Math.Pow(x, 2) + e * x + d;
            }
            else if (temp.Length == 6)
            {
                var a = double.Parse(temp[0].Substring(2), NumberFormatInfo.InvariantInfo);
                var b = double.Parse(temp[1].Substring(1), NumberFormatInfo.InvariantInfo);
                var c = double.Parse(temp[2].Substring(1), NumberFormatInfo.InvariantInfo);
                var e = double.Parse(temp[3].Substring(1), NumberFormatInfo.InvariantInfo);
                var f = double.Parse(temp[4].Substring(1), NumberFormatInfo.InvariantInfo);
                var d = double.Parse(temp[5], NumberFormatInfo.InvariantInfo);
                calculateFunc = x => a * Math.Pow(x, 5) + b * Math.Pow(x, 4) + c * Math.Pow(x, 3) + e * Math.Pow(x, 2) + f * x + d;
            }
            else if (temp.Length == 7)
            {
                var a = double.Parse(temp[0].Substring(2), NumberFormatInfo.InvariantInfo);
                var b = double.Parse(temp[1].Substring(1), NumberFormatInfo.InvariantInfo);
                var c = double.Parse(temp[2].Substring(1), NumberFormatInfo.InvariantInfo);
                var e = double.Parse(temp[3].Substring(1), NumberFormatInfo.InvariantInfo);
                var f = double.Parse(temp[4].Substring(1), NumberFormatInfo.InvariantInfo);
                var g = double.Parse(temp[5].Substring(1), NumberFormatInfo.InvariantInfo);
                var d = double.Parse(temp[6], NumberFormatInfo.InvariantInfo);
                calculateFunc = x => a * Math.Pow(x, 6) + b * Math.Pow(x, 5) + c * Math.Pow(x, 4) + e * Math.Pow(x, 3) + f * Math.Pow(x, 2) + g * x + d;
            }
            else
                throw new ArgumentException("This is not a Polinominal representation between degree 1 to 6");
        }

        /// <summary>
        /// The constructor sets this, but it stays writable, so a caller may replace the parsed
        /// function.
        /// </summary>
        public Func<double, double> calculateFunc
        { get; set; }
    }
}
