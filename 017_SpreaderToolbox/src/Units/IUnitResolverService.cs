using Unit_Conversion;
using Unit_Conversion.Enums;

namespace SpreaderToolbox.Units
{
    /// <summary>
    /// Service to provide information about the unit.
    /// </summary>
    public interface IUnitResolverService
    {
        /// <summary>
        /// Resolves the <see cref="UnitType"/> for the <paramref name="measurementSystem"/> and the 
        /// <paramref name="measurementType"/>.
        /// </summary>
        UnitType ResolveUnitType(MeasurementSystem measurementSystem, MeasurementType measurementType);
        
        /// <summary>
        /// <para>
        /// Resolves the measurement unit text (without value part) for the <see cref="UnitType"/>.
        /// </para>
        /// <para>
        /// e.g. "mm", "l/Wagen", ...
        /// </para>
        /// </summary>
        string ResolveUnitText(MeasurementSystem measurementSystem, MeasurementType measurementType);

        /// <summary>
        /// <para>
        /// Resolves the measurement unit text (without value part) for the <see cref="UnitType"/>.
        /// </para>
        /// <para>
        /// e.g. "mm", "l/Wagen", ...
        /// </para>
        /// </summary>
        string ResolveUnitText(UnitType unitType);
    }
}
