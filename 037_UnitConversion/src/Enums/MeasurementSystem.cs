namespace Unit_Conversion.Enums
{
    /// <summary>
    /// Parsed case-insensitively from the unit type string of lookups.
    /// </summary>
    public enum MeasurementSystem
    {
        Metric,
        Imperial
    }
}
