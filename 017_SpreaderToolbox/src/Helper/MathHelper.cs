/*
 * Multiplies the four inputs and divides by 1200: 100, 24, 10 and 1 give 20.
 */
namespace SpreaderToolbox.Helper
{
    public class MathHelper
    {
        public static double FlowRateCalculator(double spreadVolume, double workingWidth, double workingSpeed, double calibrationFactorParameter)
        {
            return (spreadVolume * workingWidth * workingSpeed * calibrationFactorParameter)/1200;
        }
    }
}
