/*
 * Twelve spreader features as a plain enum with sequential values from zero, so each value names
 * exactly one feature.
 */
namespace SpreaderToolbox.Enum
{
    public enum SpreaderFeatures
    {
        ElectronicSliderControl,
        Hydro,
        ArgusTwin,
        WindControl,
        Bluetooth,
        BedSpreadDeflector,
        BorderSpreadDeflector,
        ArgusXt,
        WeighCellSpreader,
        FlowControl,
        SectionControl,
        ManualSliderControl
    }
}
