/*
 * Converts a reference throwing width to a disc-specific width and back by multiplying or dividing
 * by a DiscZoomRegression curve evaluated at the disc speed. ToDisc and ToSk use the plain curves,
 * while ToDisc95 and ToSk95 use the curves with the 95 suffix. Each pair is inverse, so ToSk(d, s,
 * ToDisc(d, s, w)) gives w back up to rounding when the curve value is nonzero. Ts10 and Ts30
 * reuse the Ts1 and Ts3 curves. All four methods return -1 for any disc that is not listed.
 */
namespace Selviria.SelmeRo.SpreadTestCalculation.Public
{
    public static class SkThrowingWidthCalculation
    {
        /// <summary>
        /// Example: if the curve gives 1.1 at the chosen speed, a reference width of 20 becomes 22.
        /// GoodSpreadSetting calls this once per candidate speed, and each call builds a fresh
        /// regression object.
        /// </summary>
        public static double ToDisc(Discs disc, double discSpeed, double throwingWidthSk50)
        {
            switch (disc)
            {
                case Discs.Ts1:
                    return throwingWidthSk50 * DiscZoomRegression.ts1Regression.Transform(discSpeed);
                case Discs.Ts10:
                    return throwingWidthSk50 * DiscZoomRegression.ts1Regression.Transform(discSpeed);
                case Discs.Ts2:
                    return throwingWidthSk50 * DiscZoomRegression.ts2Regression.Transform(discSpeed);
                case Discs.Ts3:
                    return throwingWidthSk50 * DiscZoomRegression.ts3Regression.Transform(discSpeed);
                case Discs.Ts30:
                    return throwingWidthSk50 * DiscZoomRegression.ts3Regression.Transform(discSpeed);
                case Discs.Ts20:
                    return throwingWidthSk50 * DiscZoomRegression.ts20Regression.Transform(discSpeed);

            }

            return -1;
        }

        /// <summary>
        /// Works like ToDisc but uses the 95-suffixed curves, so the same inputs generally give a
        /// different width.
        /// </summary>
        public static double ToDisc95(Discs disc, double discSpeed, double throwingWidthSk50)
        {
            switch (disc)
            {
                case Discs.Ts1:
                    return throwingWidthSk50 * DiscZoomRegression.ts1Regression95.Transform(discSpeed);
                case Discs.Ts10:
                    return throwingWidthSk50 * DiscZoomRegression.ts1Regression95.Transform(discSpeed);
                case Discs.Ts2:
                    return throwingWidthSk50 * DiscZoomRegression.ts2Regression95.Transform(discSpeed);
                case Discs.Ts3:
                    return throwingWidthSk50 * DiscZoomRegression.ts3Regression95.Transform(discSpeed);
                case Discs.Ts30:
                    return throwingWidthSk50 * DiscZoomRegression.ts3Regression95.Transform(discSpeed);
                case Discs.Ts20:
                    return throwingWidthSk50 * DiscZoomRegression.ts20Regression95.Transform(discSpeed);
            }
            
            return -1;
        }
        
        /// <summary>
        /// Divides by the curve value, and a curve value of zero gives infinity or NaN under double
        /// division instead of throwing. With a curve value of 1.1, a disc width of 22 maps back to
        /// 20.
        /// </summary>
        public static double ToSk(Discs disc, double discSpeed, double throwingWidthDisc50)
        {
            switch (disc)
            {
                case Discs.Ts1:
                    return throwingWidthDisc50 / DiscZoomRegression.ts1Regression.Transform(discSpeed) ;
                case Discs.Ts10:
                    return throwingWidthDisc50 / DiscZoomRegression.ts1Regression.Transform(discSpeed) ;
                case Discs.Ts2:
                    return throwingWidthDisc50 / DiscZoomRegression.ts2Regression.Transform(discSpeed) ;
                case Discs.Ts3:
                    return throwingWidthDisc50 / DiscZoomRegression.ts3Regression.Transform(discSpeed) ;
                case Discs.Ts30:
                    return throwingWidthDisc50 / DiscZoomRegression.ts3Regression.Transform(discSpeed) ;
                case Discs.Ts20:
                    return throwingWidthDisc50 / DiscZoomRegression.ts20Regression.Transform(discSpeed) ;
            }

            return -1;
        }

        /// <summary>
        /// Inverse of ToDisc95 only. Pairing ToDisc with ToSk95 does not round-trip, because the
        /// two use different curves.
        /// </summary>
        public static double ToSk95(Discs disc, double discSpeed, double throwingWidthDisc50)
        {
            switch (disc)
            {
                case Discs.Ts1:
                    return throwingWidthDisc50 / DiscZoomRegression.ts1Regression95.Transform(discSpeed) ;
                case Discs.Ts10:
                    return throwingWidthDisc50 / DiscZoomRegression.ts1Regression95.Transform(discSpeed) ;
                case Discs.Ts2:
                    return throwingWidthDisc50 / DiscZoomRegression.ts2Regression95.Transform(discSpeed) ;
                case Discs.Ts3:
                    return throwingWidthDisc50 / DiscZoomRegression.ts3Regression95.Transform(discSpeed) ;
                case Discs.Ts30:
                    return throwingWidthDisc50 / DiscZoomRegression.ts3Regression95.Transform(discSpeed) ;
                case Discs.Ts20:
                    return throwingWidthDisc50 / DiscZoomRegression.ts20Regression95.Transform(discSpeed) ;
            }

            return -1;
        }
    }
}
