/*
 * Holds values for normal spreading: integer disc speed and drop point, then doubles for vnLong,
 * vnShort, the argus angle, the flight parameter and widths at 50 and 95, the throwing angle, and
 * the switch points and adjustments, plus user hints.
 */
using System.Collections.Generic;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadSettingDependencies
{
    public class NormalSpreading
    {
        public int? discSpeed { get; set; }
        public int? dropPoint { get; set; }
        public double? vnLong { get; set; }
        public double? vnShort { get; set; }
        public double? argusAngle { get; set; }
        public double? flightParameter { get; set; }
        public double? flightWidth50 { get; set; }
        public double? flightWidth95 { get; set; }
        public double? throwingAngle50 { get; set; }

        /// <summary>
        /// switchOnPoint and switchOffPoint are separate nullable values, and no order between them
        /// is enforced here.
        /// </summary>
        public double? switchOnPoint { get; set; }

        public double? switchOffPoint { get; set; }
        public double? throwingAngleAdjustment { get; set; }

        public double? discSpeedAdjustment { get; set; }
        public List<string> userHint { get; set; }
    }
}
