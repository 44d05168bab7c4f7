/*
 * Kinds of measurement; DIAMETER is 0 and therefore the default value.
 */
namespace SpreaderToolbox.Units
{
    public enum MeasurementType
    {
        DIAMETER,
        BULKDENSITY,
        DISTANCE
    }
}
