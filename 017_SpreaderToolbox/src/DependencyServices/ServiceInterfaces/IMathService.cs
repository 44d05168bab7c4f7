/*
 * Declares one calculation that combines a calibration test result value with a multiplicator into
 * a double.
 */
namespace SpreaderToolbox.DependencyServices.ServiceInterfaces
{
    public interface IMathService
    {
        public double CalcCalibrationTestResultValue(
            double resultValue,
            double multiplicator
        );
    }
}
