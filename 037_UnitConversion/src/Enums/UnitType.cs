/*
 * Numbers the units used in conversion. The members after SizeGuideNumber reuse earlier values, so
 * parsing either spelling gives the same value, and ToString on a shared value may return either
 * name.
 */
namespace Unit_Conversion.Enums
{
    public enum UnitType
    {
        Undefined = 0,
        Millimeters = 1,
        Meters = 2,
        Kilometers = 3,
        Feet = 4,
        Miles = 5,
        KilogramsPerHectare = 6,
        PoundsPerAcre = 7,
        KilogramsPerLitre = 8,
        PoundsPerGallon = 9,
        PoundsPerCubicFeet = 10,
        Kilograms = 11,
        Pounds = 12,
        KilogramsPerMinute = 13,
        PoundsPerMinute = 14,
        SizeGuideNumber = 15,
        // Singular and short spellings of the same units.
        Nullable = Undefined,
        Millimeter = Millimeters,
        Meter = Meters,
        Foot = Feet,
        KilogramsPerLiter = KilogramsPerLitre,
        SGN = SizeGuideNumber
    }
}
