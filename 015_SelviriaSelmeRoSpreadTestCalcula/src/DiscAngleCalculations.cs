/*
 * Computes the angle difference between two disc setups. The origin disc and speed are fixed at
 * construction, and the destination disc and speed are passed on each call. The constructor picks
 * one DiscAngleRegression curve for the origin disc: Ts10 shares the Ts1 curve and Ts30 shares the
 * Ts3 curve. AngleOffset evaluates that curve at the origin speed and subtracts the destination
 * disc's curve evaluated at the destination speed.
 */
using Selviria.SelmeRo.BasicCalculation.Public;

namespace Selviria.SelmeRo.SpreadTestCalculation.Public
{
    public class DiscAngleCalculations
    {
        private readonly double _originDiscSpeed;
        /// <summary>
        /// Each DiscAngleRegression property builds a new object on every read, so these fields
        /// hold instances that no other caller shares.
        /// </summary>
        private readonly PolynomialRegression _ts1;
        private readonly PolynomialRegression _ts2;
        private readonly PolynomialRegression _ts3;
        private readonly PolynomialRegression _ts20;
        /// <summary>
        /// Curve for the origin disc. It stays null when the constructor's disc matches none of the
        /// cases, such as Discs.Other.
        /// </summary>
        private readonly PolynomialRegression _origRegression;

        public DiscAngleCalculations(Discs disc, double originDiscSpeed)
        {
            _originDiscSpeed = originDiscSpeed;
            _ts1 = DiscAngleRegression.ts1PolynomialRegression;
            _ts2 = DiscAngleRegression.ts2PolynomialRegression;
            _ts3 = DiscAngleRegression.ts3PolynomialRegression;
            _ts20 = DiscAngleRegression.ts20PolynomialRegression;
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
        /// Returns the origin curve at the origin speed minus the destination curve at the
        /// destination speed, so the same disc at the same speed gives 0. A destination disc that
        /// is not listed leaves the starting 0 untouched. Example: if the origin curve gives -150
        /// and the destination curve gives -140, the offset is -10.
        /// </summary>
        public double AngleOffset(Discs destinationDisc, double destinationDiscSpeed)
        {
            var dblAngleOffsetOrig = 0D;
                    switch (destinationDisc)
                    {
                        case Discs.Ts1:
                            dblAngleOffsetOrig += _origRegression.Transform(_originDiscSpeed);
                            dblAngleOffsetOrig -= _ts1.Transform(destinationDiscSpeed);
                            break;
                        case Discs.Ts10:
                            dblAngleOffsetOrig += _origRegression.Transform(_originDiscSpeed);
                            dblAngleOffsetOrig -= _ts1.Transform(destinationDiscSpeed);
                            break;
                        case Discs.Ts2:
                            dblAngleOffsetOrig += _origRegression.Transform(_originDiscSpeed);
                            dblAngleOffsetOrig -= _ts2.Transform(destinationDiscSpeed);
                            break;
                        case Discs.Ts3:
                            dblAngleOffsetOrig += _origRegression.Transform(_originDiscSpeed);
                            dblAngleOffsetOrig -= _ts3.Transform(destinationDiscSpeed);
                            break;
                        case Discs.Ts30:
                            dblAngleOffsetOrig += _origRegression.Transform(_originDiscSpeed);
                            dblAngleOffsetOrig -= _ts3.Transform(destinationDiscSpeed);
                            break;
                        case Discs.Ts20:
                            dblAngleOffsetOrig += _origRegression.Transform(_originDiscSpeed);
                            dblAngleOffsetOrig -= _ts20.Transform(destinationDiscSpeed);
                            break;
                    }

                    return dblAngleOffsetOrig;
        }
    }
}
