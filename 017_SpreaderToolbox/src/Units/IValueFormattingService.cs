using Unit_Conversion.Enums;

namespace SpreaderToolbox.Units
{
    /// <summary>
    /// Formats values depending on the <see cref="MeasurementType"/> and the <see cref="MeasurementSystem"/>
    /// </summary>
    public interface IValueFormattingService
    {
        /// <summary>
        /// <para>
        /// Formats the value depending on the <see cref="MeasurementSystem"/> and the <see cref="MeasurementType"/>.
        /// </para>
        /// <para>
        /// The value is formatted with the suitable amount of decimal places using "." as decimal separator.
        /// </para>
        /// </summary>
        string FormatValueWithUnit(MeasurementSystem measurementSystem, double? value, MeasurementType measurementType);

        /// <summary>
        /// Converts a value for the given measurement system; the value may be null, and the
        /// nullable return type allows a null result.
        /// </summary>
        double? ConvertValue(MeasurementSystem measurementSystem, double? value, MeasurementType measurementType);
    }
}
