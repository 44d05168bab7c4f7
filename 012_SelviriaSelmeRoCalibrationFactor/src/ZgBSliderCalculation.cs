/*
 * Converts width, speed, rate and bulk density into a slider value for a two-gear drive, and caps
 * that value at 68.
 */
using Selviria.SelmeRo.BasicCalculation.Public;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;

namespace Selviria.SelmeRo.CalibrationFactorCalculation
{
    public static class ZgBSliderCalculation
    {
        public static SpreadVolumeControl GetZgBSlider(double workingWidth , double speed, double kgHa , double  bulkDensity)
        {
            // Example: 24, 12 and 200 at density 1 give 57600 / 3700 ≈ 15.6, so gear 1 is kept.
            double gPerM = (workingWidth * speed * kgHa) / (3700 * bulkDensity);

            // Above 50, the second gear halves the value. For example, 150 becomes 75, which
            // exceeds 68, so the result is capped at 68 and marked max and invalid.
            var gear = gPerM > 50 ? 2 : 1;

            gPerM = gPerM / gear;

            if(gPerM > 68)
            {
                gPerM = 68;
                return  new SpreadVolumeControl
                {
                    gearPosition = 2,
                    sliderPosition = gPerM,
                    isMax = true,
                    isValid = false
                };
            } else
            {
                return new SpreadVolumeControl
                {
                    gearPosition = gear,
                    sliderPosition = gPerM,
                    isMax = false,
                    isValid = true
                };
            }
         
        }
    }
}
