/*
 * Carries one candidate disc setting, and GetSetting fills throwingAngle50 with the clamped aww
 * value.
 */
namespace Selviria.SelmeRo.SpreadTestCalculation.Public
{
    public class TsSpreadSetting
    {
        public Discs disc { get; set; }
        public int discSpeed { get; set; }
        public double workingWidth { get; set; }
        public int pe { get; set; }
        public double throwingWidth50 { get; set; }
        public double throwingAngle50 { get; set; }
    }
}
