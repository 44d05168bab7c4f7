/*
 * Smooths an input by moving a stored output part of the way toward each new input. The constant
 * is kept as its reciprocal, and each Calc call updates the shared output.
 */
using System;

namespace Selviria.SelmeRo.BasicCalculation.Public
{
    /// <summary>
    /// https://doc.ecopower.de/library/Functions/F_PT1.html
    /// </summary>
    public class Pt1
    {
        private readonly double _stepConstant;
        private double _laststep;
        private double _pt1Val;

        public double stepConstant => 1d / _stepConstant;

        public double value => _pt1Val;

        internal Pt1(double startVal, double startStep, double stepConstant)
        {
            _pt1Val = startVal;
            _stepConstant = 1d / stepConstant;

            _laststep = startStep;
        }

        public Pt1(double startVal, double stepConstant)
        {
            _pt1Val = startVal;
            _stepConstant = 1d / stepConstant;
        }

        internal double Calc(double value1, double step)
        {
            // The gain scales with the distance between this step and the previous one. The public
            // constructor leaves _laststep at 0.
            var stepChange = Math.Abs(step - _laststep);
            _laststep = step;

            var stepChangeAmplified = (value1 - _pt1Val) * stepChange * _stepConstant;
            _pt1Val = _pt1Val + stepChangeAmplified;

            return _pt1Val;
        }

        public double Calc(double value1)
        {
            // With constant 4, output 0 and input 8, the output becomes 2. A constant of 1 jumps
            // straight to the input.
            var stepChangeAmplified = (value1 - _pt1Val) * _stepConstant;
            _pt1Val = _pt1Val + stepChangeAmplified;

            return _pt1Val;
        }
    }
}
