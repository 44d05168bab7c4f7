/*
 * Builds a recommended disc setting from a reference throwing angle and width. GetSetting converts
 * both to the chosen disc at four fixed speeds through SkThrowingWidthCalculation and
 * SkThrowingAngleCalculation. It then derives a value from GoodVk.CalcAww for each speed and
 * returns one candidate.
 */
using System.Collections.Generic;
using System.Linq;

namespace Selviria.SelmeRo.SpreadTestCalculation.Public
{
    public class GoodSpreadSetting
    {
        public double skThrowingAngle50 { get; }
        public double skThrowingWidth50 { get; }

        public GoodSpreadSetting(double skThrowingAngle50, double skThrowingWidth50)
        {
            this.skThrowingAngle50 = skThrowingAngle50;
            this.skThrowingWidth50 = skThrowingWidth50;
        }

        public TsSpreadSetting GetSetting(Discs disc, double workingWidth)
        {
            var settings = new List<TsSpreadSetting>();

            foreach (var discSpeed in new[] {600, 720, 800, 900})
            {
                var throwingWidth50 = SkThrowingWidthCalculation.ToDisc(disc, discSpeed, skThrowingWidth50);
                var throwingAngle50 = SkThrowingAngleCalculation.ToDisc(disc, discSpeed, skThrowingAngle50);
                var aww = GoodVk.CalcAww(disc, throwingWidth50, workingWidth);

                // Raises values below 17 to 17. For Discs.Other, CalcAww and the angle conversion
                // both return -1, so this gives 17 and pe becomes (int)(17 - (-1)) = 18. The cast
                // truncates toward zero.
                aww = aww < 17 ? 17 : aww;
                var pe = (int) (aww - throwingAngle50);
                
                // The stored throwingAngle50 is the clamped aww, not the converted angle.
                settings.Add(new TsSpreadSetting
                {
                    disc = disc,
                    discSpeed = discSpeed,
                    workingWidth = workingWidth,
                    pe = pe,
                    throwingWidth50 = throwingWidth50,
                    throwingAngle50 = aww
                });
            }

            // Takes the last, and so fastest, speed whose stored value exceeds 20, otherwise the
            // 600 entry. Stored values of 18, 22, 25 and 19 pick 800.
            var setting = settings.LastOrDefault(x => x.throwingAngle50 > 20D);
            return setting ?? settings.First();
        }
    }
}
