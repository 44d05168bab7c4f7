/*
 * Holds limiter boundary settings: disc speed, limiter position, height, swilled position, a
 * quantity reduction with its slider value, and user hints. The limiter itself is a LimiterName
 * object that holds only a name.
 */
using System.Collections.Generic;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadSettingDependencies
{
    public class Limiter
    {
        public LimiterName limiter { get; set; }
        public int? discSpeed { get; set; }
        public string limiterPosition { get; set; }
        public int? limiterHeight { get; set; }
        public string limiterSwilledPos { get; set; }
        public double? quantityReduction { get; set; }
        public double? quantityReductionSlider { get; set; }
        public List<string> userHint { get; set; }
    }

    /// <summary>
    /// Wraps the limiter name so that JSON reads it as an object with a name field, not as a bare
    /// string.
    /// </summary>
    public class LimiterName
    {
        public string name { get; set; }
    }
}
