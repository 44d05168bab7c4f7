/*
 * Scales a calibration test result by a multiplier; for example, 2.5 with multiplicator 4 gives
 * 10.
 */
using SpreaderToolbox.DependencyServices.ServiceInterfaces;


namespace SpreaderToolbox.Services.System
{
    public class MathService : IMathService
    {
        public double CalcCalibrationTestResultValue(double resultValue, double multiplicator)
        {
            return resultValue * multiplicator;
        }
    }
}
