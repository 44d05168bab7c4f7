/*
 * Holds the coefficients of a fitted polynomial and evaluates it at x, but only for degree 2.
 */
using System;

namespace Selviria.SelmeRo.BasicCalculation.Public
{
    public class PolynomialRegression
    {
        public int Degree { get; }

        public PolynomialRegression(int degree)
        {
            this.Degree = degree;
        }

        public double Intercept
        { get; set; }

        public int NumberOfInputs
        { get; set; }

        public double[] Weights
        { get; set; }

        public int NumberOfOutputs
        { get; set; }

        public double Transform(double x)
        {
            // Weights[0] multiplies x² and Weights[1] multiplies x, so Weights needs at least two
            // entries. Any other degree throws.
            if (this.Degree == 2)
                return this.Weights[0] * Math.Pow(x, 2) + this.Weights[1] * x +
                       this.Intercept;

            else
            {
                throw new NotImplementedException();

            }

        }
    }
}
