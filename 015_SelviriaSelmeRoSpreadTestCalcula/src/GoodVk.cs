/*
 * Computes a value from throwing width ww and working width awb: a cubic in ww multiplied by awb,
 * plus a straight line in ww. Each disc family has its own fixed coefficients, with Ts10 sharing
 * Ts1's and Ts30 sharing Ts3's. Discs that are not listed return -1.
 */
using System;

namespace Selviria.SelmeRo.SpreadTestCalculation.Public
{
    public static class GoodVk
    {
        public static double CalcAww(Discs disc, double throwingWidth, double workingWidth)
        {
            var ww = throwingWidth;
            var awb = workingWidth;

            switch (disc)
            {
                case Discs.Ts1:
                    // Example for Ts1 with ww 10 and awb 24: the cubic gives 2.08165, times 24 is
                    // 49.9596, plus 0.8549797*10 - 23.79672 = -15.246923, for a total of about
                    // 34.71.
                    return (-0.002204714 * Math.Pow(ww, 3) + 0.09802785 * Math.Pow(ww, 2) + -1.544254 * ww + 9.926119) * awb +
                           (0.8549797 * ww + -23.79672);
                case Discs.Ts10:
                    return (-0.002204714 * Math.Pow(ww, 3) + 0.09802785 * Math.Pow(ww, 2) + -1.544254 * ww + 9.926119) * awb +
                           (0.8549797 * ww + -23.79672);
                case Discs.Ts2:
                    return (-0.0007141522 * Math.Pow(ww, 3) + 0.04206723 * Math.Pow(ww, 2) + -0.8747606 * ww + 7.708492) * awb +
                           (-0.2362637 * ww + -20.0569);
                case Discs.Ts3:
                    return (-0.0004262854 * Math.Pow(ww, 3) + 0.03022685 * Math.Pow(ww, 2) + -0.7555057 * ww + 7.600432) * awb +
                           (0.576549 * ww + -30.09478);
                case Discs.Ts30:
                    return (-0.0004262854 * Math.Pow(ww, 3) + 0.03022685 * Math.Pow(ww, 2) + -0.7555057 * ww + 7.600432) * awb +
                           (0.576549 * ww + -30.09478);
                case Discs.Ts20:
                    return (-0.0002053661522070326 * Math.Pow(ww, 3) + 0.016545011108330305 * Math.Pow(ww, 2) + -0.4740966016688783 * ww + 5.820646308432247) * awb +
                           (0.1350500776309725 * ww + -26.46216621312337);
                default:
                    return -1; 
            }
        }
    }
}
