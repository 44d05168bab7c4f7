/*
 * Converts a reference throwing angle to a disc-specific one and back. ToDisc scales the reference
 * by a per-disc factor and adds the DiscAngleRegression curve at the disc speed. ToSk subtracts
 * the same curve and divides by the same factor, so ToSk(d, s, ToDisc(d, s, a)) returns a up to
 * rounding. Ts10 and Ts30 reuse the Ts1 and Ts3 factors and curves.
 */
namespace Selviria.SelmeRo.SpreadTestCalculation.Public
{
    public static class SkThrowingAngleCalculation
    {
        /// <summary>
        /// Each call reads a DiscAngleRegression property, which constructs a new regression object
        /// every time. Discs that are not listed, such as Other, return -1 without evaluating any
        /// curve.
        /// </summary>
        public static double ToDisc(Discs disc, double discSpeed, double throwingAngleSk50)
        {
            switch (disc)
            {
                case Discs.Ts1:
                    return 0.9997854660181646 * throwingAngleSk50 + DiscAngleRegression.ts1PolynomialRegression.Transform(discSpeed);
                case Discs.Ts10:
                    return 0.9997854660181646 * throwingAngleSk50 + DiscAngleRegression.ts1PolynomialRegression.Transform(discSpeed);
                case Discs.Ts2:
                    return 1.153499477372151 * throwingAngleSk50 + DiscAngleRegression.ts2PolynomialRegression.Transform(discSpeed);
                case Discs.Ts3:
                    return 1.2061712699912344 * throwingAngleSk50 + DiscAngleRegression.ts3PolynomialRegression.Transform(discSpeed);
                case Discs.Ts30:
                    return 1.2061712699912344 * throwingAngleSk50 + DiscAngleRegression.ts3PolynomialRegression.Transform(discSpeed);
                case Discs.Ts20:
                    return 1.1156170001226435 * throwingAngleSk50 + DiscAngleRegression.ts20PolynomialRegression.Transform(discSpeed);
            }

            return -1;
        }

        /// <summary>
        /// Inverse of ToDisc. The factors are nonzero constants, so the division always yields a
        /// finite result for finite inputs. A disc that is not listed likewise returns -1.
        /// </summary>
        public static double ToSk(Discs disc, double discSpeed, double throwingAngleDisc50)
        {
            switch (disc)
            {
                case Discs.Ts1:
                    return (throwingAngleDisc50 - DiscAngleRegression.ts1PolynomialRegression.Transform(discSpeed)) / 0.9997854660181646;
                case Discs.Ts10:
                    return (throwingAngleDisc50 - DiscAngleRegression.ts1PolynomialRegression.Transform(discSpeed)) / 0.9997854660181646;
                case Discs.Ts2:
                    return (throwingAngleDisc50 - DiscAngleRegression.ts2PolynomialRegression.Transform(discSpeed)) / 1.153499477372151;
                case Discs.Ts3:
                    return (throwingAngleDisc50 - DiscAngleRegression.ts3PolynomialRegression.Transform(discSpeed)) / 1.2061712699912344;
                case Discs.Ts30:
                    return (throwingAngleDisc50 - DiscAngleRegression.ts3PolynomialRegression.Transform(discSpeed)) / 1.2061712699912344;
                case Discs.Ts20:
                    return (throwingAngleDisc50 - DiscAngleRegression.ts20PolynomialRegression.Transform(discSpeed)) / 1.1156170001226435;
            }
            return -1;
        }
    }
}
