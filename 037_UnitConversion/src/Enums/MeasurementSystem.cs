namespace Unit_Conversion.Enums
{
    /// <summary>
    /// Parsed case-insensitively from the unit type string of lookups.
    /// </summary>
    public enum MeasurementSystem
    {
        Metric,
        Imperial,
        // Upper-case spellings of the same systems; their names differ only in case, so ToString
        // gives the same text when compared ignoring case.
        METRIC = Metric,
        IMPERIAL = Imperial
    }
}
