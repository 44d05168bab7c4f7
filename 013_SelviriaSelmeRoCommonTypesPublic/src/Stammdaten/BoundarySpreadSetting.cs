/*
 * A master-data setting for boundary spreading, keyed by material, sample, machine and disc types.
 * It adds a work limit, limiter and spread types, speed and quantity reductions, and a limiter
 * position and height. It carries a list of LimValue entries and reports "boundarySpreadSetting"
 * as its collection with boundarySpreadSettingId as id.
 */
using System.Collections.Generic;
using Selviria.SelmeRo.CommonTypes.Public.Common;

namespace Selviria.SelmeRo.CommonTypes.Public.Stammdaten
{
    public class BoundarySpreadSetting : GeneralHeader
    {
        public int? boundarySpreadSettingId { get; set; }

        public string materialType { get; set; }

        public string sampleType { get; set; }

        public string machineType { get; set; }

        public string discType { get; set; }

        public double? workLimit { get; set; }

        public string limiterType { get; set; }

        public string spreadType { get; set; }

        public int? discSpeedReduction { get; set; }

        public double? quantityReduction { get; set; }

        public double? quantityReductionSlider { get; set; }

        public string limiterPosition { get; set; }

        public int? limiterHeight { get; set; }

        public List<LimValue> limValue { get; set; }

        public override string collection => "boundarySpreadSetting";

        public override int? collectionId => boundarySpreadSettingId;
    }

    /// <summary>
    /// Pairs an optional position with a text value and a list of hint strings; nothing here orders
    /// or deduplicates positions.
    /// </summary>
    public class LimValue
    {
        public int? position { get; set; }
        public string value { get; set; }

        public List<string> userHint { get; set; }
    }
}
