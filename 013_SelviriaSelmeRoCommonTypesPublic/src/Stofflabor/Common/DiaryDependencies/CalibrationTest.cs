/*
 * One calibration test in a diary, with its duration, gap size, multiplicator, result value and
 * kgPerHa, all nullable.
 */
namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies;

public class CalibrationTest
{
    public int? id { get; set; }
    public double? duration { get; set; }
    public double? gapSize { get; set; }
    public double? multiplicator { get; set; }
    public double? resultValue { get; set; }
    public double? kgPerHa { get; set; }
}
