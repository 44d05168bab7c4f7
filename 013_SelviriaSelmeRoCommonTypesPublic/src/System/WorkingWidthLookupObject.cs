namespace Selviria.SelmeRo.CommonTypes.Public.System
{
    /// <summary>
    /// One row of the working-width table: widths from GteStart (inclusive) to LtEnd (exclusive)
    /// in the unit system UnitType map to the nominal width SpreadSettingWidth in m.
    /// </summary>
    public class WorkingWidthLookupObject
    {
        public double GteStart { get; set; }
        public double LtEnd { get; set; }
        public string UnitType { get; set; }
        public double SpreadSettingWidth { get; set; }
    }
}
