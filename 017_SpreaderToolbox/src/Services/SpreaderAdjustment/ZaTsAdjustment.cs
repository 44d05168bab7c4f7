/*
 * Works out corrected spreader settings from four input values and three starting settings: a
 * rotation speed, one exposed as pe and one exposed as argus. The constructor runs the steps in a
 * fixed order. CalcRotSpeed runs first, then DiscSpeedAdjustment is set from the change in speed.
 * CalcAww and CalcPe then each subtract DiscSpeedAdjustment / 50 from their table correction. Last
 * comes ThrowingAngleAdjustment from the change in argus. Clamped results go to pe and argus, and
 * unclamped ones to peNoLimit and argusNoLimit.
 */
using System.Collections.Generic;
using System;
using static Selviria.SelmeRo.BasicCalculation.Public.Interpolate;

namespace SpreaderToolbox.Services.SpreaderAdjustment
{
    class ZaTsAdjustment
    {
        private readonly int _argus;
        private readonly double _discSpeedAdjustment;
        private readonly int _pe;
        private readonly int _rotSpeed;
        private readonly double _throwingAngleAdjustment;
        private readonly double _val1;
        private readonly double _val2;
        private readonly double _val3;
        private readonly double _val4;

        /// <summary>
        /// Table keyed by the weighted ratio used in CalcPe and CalcAww; keys rise from 0.2 to
        /// 3.33, with double.MinValue and double.MaxValue entries at -25 and 15 covering ratios
        /// outside that span.
        /// </summary>
        private readonly List<KeyValuePair<double, int>> _pePairs = new List<KeyValuePair<double, int>>
        {
            new KeyValuePair<double, int>(double.MinValue, -25),
            new KeyValuePair<double, int>(0.2, -16),
            new KeyValuePair<double, int>(0.3, -14),
            new KeyValuePair<double, int>(0.4, -12),
            new KeyValuePair<double, int>(0.5, -10),
            new KeyValuePair<double, int>(0.6, -8),
            new KeyValuePair<double, int>(0.7, -6),
            new KeyValuePair<double, int>(0.8, -4),
            new KeyValuePair<double, int>(0.9, -2),
            new KeyValuePair<double, int>(1, 0),
            new KeyValuePair<double, int>(1.11, 1),
            new KeyValuePair<double, int>(1.25, 3),
            new KeyValuePair<double, int>(1.43, 4),
            new KeyValuePair<double, int>(1.67, 5),
            new KeyValuePair<double, int>(2, 7),
            new KeyValuePair<double, int>(2.5, 9),
            new KeyValuePair<double, int>(3.33, 11),
            new KeyValuePair<double, int>(double.MaxValue, 15)
        };

        /// <summary>
        /// Table for CalcRotSpeed keyed by normalised differences; the sentinel ends repeat the
        /// neighbouring values 200 and -200.
        /// </summary>
        private readonly List<KeyValuePair<double, int>> _rotSpeedPairs = new List<KeyValuePair<double, int>>
        {
            new KeyValuePair<double, int>(double.MinValue, 200),
            new KeyValuePair<double, int>(-0.25, 200),
            new KeyValuePair<double, int>(-0.15, 100),
            new KeyValuePair<double, int>(0, 0),
            new KeyValuePair<double, int>(0.2, -100),
            new KeyValuePair<double, int>(0.3, -200),
            new KeyValuePair<double, int>(double.MaxValue, -200)
        };

        public ZaTsAdjustment(double val1, double val2, double val3, double val4, int pe, int argus, int rotSpeed,
            double throwingAngleAdjustment, double discSpeedAdjustment)
        {
            _val1 = val1;
            _val2 = val2;
            _val3 = val3;
            _val4 = val4;
            _pe = pe;
            _argus = argus;
            _rotSpeed = rotSpeed;
            _throwingAngleAdjustment = throwingAngleAdjustment;
            _discSpeedAdjustment = discSpeedAdjustment;

            // Must run first: DiscSpeedAdjustment is derived from the new speed, and CalcAww and
            // CalcPe read it, so moving these calls after them would make both see null and
            // subtract 0.
            this.rotSpeed = CalcRotSpeed();
            DiscSpeedAdjustment = CalculateDiscSpeedAdjustment(_rotSpeed, this.rotSpeed);
            var aww = CalcAww();
            CalcPe();
            // Takes the clamped argus returned by CalcAww, not argusNoLimit.
            ThrowingAngleAdjustment = CalculateThrowingAngleAdjustment(_argus, aww);
        }

        public int peNoLimit { get; private set; }

        public int pe { get; set; }
        public int rotSpeed { get; }

        public int argus { get; set; }
        public int argusNoLimit { get; set; }
        public double? ThrowingAngleAdjustment { get; set; }

        public double? DiscSpeedAdjustment { get; set; }

        private void CalcPe()
        {
            var denominator = _val3 * 0.5 + _val4 * 1.5;
            // Also true when the denominator is NaN; pe then keeps the input value without
            // clamping.
            if (!(denominator > 0))
            {
                pe = _pe;
                peNoLimit = _pe;
                return;
            }

            // Example: val1=2, val2=1, val3=1, val4=1 gives denominator 0.5+1.5 = 2 and quotient
            // (2.4+0.8)/2 = 1.6, between the 1.43 and 1.67 keys.
            var quotient = (_val1 * 1.2 + _val2 * 0.8) / denominator;

            var correction = _pePairs.Interpolate1D(x => x.Key, y => y.Value, quotient);
            // Example: speed raised by 100 with a zero incoming disc adjustment gives
            // DiscSpeedAdjustment 100 and lowers the correction by 2.
            correction -= (DiscSpeedAdjustment ?? 0) / 50.0;
            var calcCorrection = _pe + (int)Math.Round(correction);
            peNoLimit = calcCorrection;
            // pe is clamped to 0..60.
            calcCorrection = calcCorrection > 0 ? calcCorrection : 0;
            calcCorrection = calcCorrection < 60 ? calcCorrection : 60;
            pe = calcCorrection;
        }

        private int CalcAww()
        {
            var lowVal = 120;
            var denominator = _val3 * 0.5 + _val4 * 1.5;
            if (!(denominator > 0))
            {
                argus = _argus;
                argusNoLimit = _argus;
                return argus;
            }

            var quotient = (_val1 * 1.2 + _val2 * 0.8) / denominator;

            var correction = _pePairs.Interpolate1D(x => x.Key, y => y.Value, quotient);
            correction -= (DiscSpeedAdjustment ?? 0) / 50.0;

            // Same ratio and table as CalcPe, but the rounded correction is multiplied by 10
            // before adding, and the result is clamped to 120..450.
            var calcCorrection = _argus + (int)Math.Round(correction) * 10;
            argusNoLimit = calcCorrection;
            calcCorrection = calcCorrection > lowVal ? calcCorrection : lowVal;
            calcCorrection = calcCorrection < 450 ? calcCorrection : 450;
            argus = calcCorrection;

            return argus;
        }

        private int CalcRotSpeed()
        {
            var denominator = _val1 + _val2 + _val3 + _val4;
            if (denominator > 0)
            {
                // Compares val1+val4 with val2+val3 as a share of the total; with 2,1,1,1 this is
                // (3-2)/5 = 0.2, the 0.2 key.
                var quotientY = (_val1 + _val4 - (_val2 + _val3)) / denominator;
                var leftRightAdjustment =
                    _rotSpeedPairs.Interpolate1D(x => x.Key, y => y.Value, quotientY);

                // Compares val2+val4 with val1+val3; with 2,1,1,1 this is (2-3)/5 = -0.2.
                var quotientX = (_val2 + _val4 - (_val1 + _val3)) / denominator;
                var rearFrontAdjustment =
                    _rotSpeedPairs.Interpolate1D(x => x.Key, y => y.Value, quotientX);
                // Math.Round rounds halves to even, so a sum of 75 becomes 100 and 125 also
                // becomes 100 before the starting speed is added.
                var calcRotSpeedResult = (int)Math.Round((leftRightAdjustment + rearFrontAdjustment) / 50.0) * 50 +
                                         _rotSpeed;
                // Limited to 500..950; a zero or negative total skips this and returns the
                // starting speed unclamped.
                if (calcRotSpeedResult <= 500)
                    return 500;

                if (calcRotSpeedResult >= 950)
                    return 950;

                return calcRotSpeedResult;
            }

            return _rotSpeed;
        }

        /// <summary>
        /// Adds onto the incoming adjustment: old 600, new 700 and incoming 10 give 110.
        /// </summary>
        private double CalculateDiscSpeedAdjustment(int oldRotationSpeed, int newRotationSpeed)
        {
            return _discSpeedAdjustment + (newRotationSpeed - oldRotationSpeed);
        }

        private double CalculateThrowingAngleAdjustment(int oldThrowingAngle, int newThrowingAngle)
        {
            return _throwingAngleAdjustment + (newThrowingAngle - oldThrowingAngle);
        }
         
    }
}
