/*
 * Computes flowrate*600/(speed*workingWidth); for example flowrate 2, speed 12 and width 10 give
 * 10. A zero speed or width yields Infinity or NaN.
 */
namespace Selviria.SelmeRo.SpreadTestCalculation.Public.Models
{
    public class UnitConverter
    {
        public static double KgMinToKgHa(double speed, double workingWidth, double flowrate)
        {
            var returnValue = (flowrate * 60 * 10) / (speed * workingWidth);
            return returnValue;
        }
    }
}
