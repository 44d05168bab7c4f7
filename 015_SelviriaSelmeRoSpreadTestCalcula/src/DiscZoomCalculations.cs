/*
 * Computes a ratio between the fitted zoom values of two disc setups. The origin disc and speed
 * are fixed at construction, and the destination disc and speed are given on each call. The
 * constructor maps the origin disc to one DiscZoomRegression curve, with Ts10 using Ts1's curve
 * and Ts30 using Ts3's. RadiusFactor divides the destination curve's value at its speed by the
 * origin curve's value at the origin speed. Only the plain curves are used here, not the ones with
 * the 95 suffix.
 */
using Selviria.SelmeRo.BasicCalculation.Public;

namespace Selviria.SelmeRo.SpreadTestCalculation.Public
{
    public class DiscZoomCalculations
    {
        private readonly double _originDiscSpeed;
        private readonly PolynomialRegression _ts1;
        private readonly PolynomialRegression _ts2;
        private readonly PolynomialRegression _ts3;
        private readonly PolynomialRegression _ts20;
        /// <summary>
        /// Left null when the constructor's disc matches no case, for example Discs.Other.
        /// </summary>
        private readonly PolynomialRegression _origRegression;

        public DiscZoomCalculations(Discs disc, double originDiscSpeed)
        {
            _originDiscSpeed = originDiscSpeed;
            // Each property read builds a fresh regression object owned by this instance.
            _ts1 = DiscZoomRegression.ts1Regression;
            _ts2 = DiscZoomRegression.ts2Regression;
            _ts3 = DiscZoomRegression.ts3Regression;
            _ts20 = DiscZoomRegression.ts20Regression;

            switch (disc)
            {
                    case Discs.Ts1:
                        _origRegression = _ts1;
                        break;
                    case Discs.Ts10:
                        _origRegression = _ts1;
                        break;
                    case Discs.Ts2:
                        _origRegression = _ts2;
                        break;
                    case Discs.Ts3:
                        _origRegression = _ts3;
                        break;
                    case Discs.Ts30:
                        _origRegression = _ts3;
                        break;
                    case Discs.Ts20:
                        _origRegression = _ts20;
                        break;
            }
        }

        /// <summary>
        /// Starts at 1, divides by the origin value, then multiplies by the destination value, so
        /// the same disc and speed give 1. A destination disc that is not listed returns 1
        /// unchanged. Example: an origin value of 1.2 and a destination value of 0.9 give 0.75. A
        /// zero origin value yields infinity or NaN under double division rather than an exception.
        /// </summary>
        public double RadiusFactor(Discs destinationDisc, double destinationDiscSpeed)
        {
            var dblRadiusFactorOrig = 1D;

                    switch (destinationDisc)
                    {
                        case Discs.Ts1:
                            dblRadiusFactorOrig /= _origRegression.Transform(_originDiscSpeed);
                            dblRadiusFactorOrig *= _ts1.Transform(destinationDiscSpeed);
                            break;
                        case Discs.Ts10:
                            dblRadiusFactorOrig /= _origRegression.Transform(_originDiscSpeed);
                            dblRadiusFactorOrig *= _ts1.Transform(destinationDiscSpeed);
                            break;
                        case Discs.Ts2:
                            dblRadiusFactorOrig /= _origRegression.Transform(_originDiscSpeed);
                            dblRadiusFactorOrig *= _ts2.Transform(destinationDiscSpeed);
                            break;
                        case Discs.Ts3:
                            dblRadiusFactorOrig /= _origRegression.Transform(_originDiscSpeed);
                            dblRadiusFactorOrig *= _ts3.Transform(destinationDiscSpeed);
                            break;
                        case Discs.Ts30:
                            dblRadiusFactorOrig /= _origRegression.Transform(_originDiscSpeed);
                            dblRadiusFactorOrig *= _ts3.Transform(destinationDiscSpeed);
                            break;
                        case Discs.Ts20:
                            dblRadiusFactorOrig /= _origRegression.Transform(_originDiscSpeed);
                            dblRadiusFactorOrig *= _ts20.Transform(destinationDiscSpeed);
                            break;
                    }

                    return dblRadiusFactorOrig;
        }
    }
}
