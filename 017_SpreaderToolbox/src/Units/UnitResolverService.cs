/*
 * Maps a measurement system and measurement type to the unit used for display, and maps a unit to
 * its localized label. Two static tables drive this: one keyed by system and then by measurement
 * type, and one keyed by unit. The text overload that takes a system and a type first resolves the
 * unit in the nested table, then hands it to the unit-to-text overload. Both lookups must
 * therefore agree on the same unit. A lookup that finds nothing falls back to UnitType.Nullable or
 * an empty string instead of throwing.
 */
using System;
using System.Collections.Generic;
using SpreaderToolbox.Resx;
using Unit_Conversion.Enums;

namespace SpreaderToolbox.Units
{
    public class UnitResolverService : IUnitResolverService
    {
        /// <summary>
        /// The outer key is the measurement system and the inner key is the measurement type. Both
        /// systems cover the same three types: for example, IMPERIAL with DISTANCE gives Foot and
        /// METRIC with DISTANCE gives Meter. A system or type not listed here resolves to the
        /// fallbacks below.
        /// </summary>
        private static readonly Dictionary<MeasurementSystem, Dictionary<MeasurementType, UnitType>> unitsMeasurementMapping =
        new Dictionary<MeasurementSystem, Dictionary<MeasurementType, UnitType>>()
        {
            {
                MeasurementSystem.IMPERIAL,
                new Dictionary<MeasurementType, UnitType>()
                {
                    { MeasurementType.DIAMETER, UnitType.SGN },
                    { MeasurementType.BULKDENSITY, UnitType.PoundsPerCubicFeet },
                    { MeasurementType.DISTANCE, UnitType.Foot }
                }
            },
            {
                MeasurementSystem.METRIC,
                new Dictionary<MeasurementType, UnitType>()
                {
                    { MeasurementType.DIAMETER, UnitType.Millimeter },
                    { MeasurementType.BULKDENSITY, UnitType.KilogramsPerLiter },
                    { MeasurementType.DISTANCE, UnitType.Meter }
                }
            }
        };

        /// <summary>
        /// Holds one label for each unit used in the table above. The resource strings are read
        /// once, when the type is initialized.
        /// </summary>
        private static readonly Dictionary<UnitType, string> unitTypeTextMapping =
            new Dictionary<UnitType, string>()
            {
                { UnitType.Foot, AppResources.UnitFoot },
                { UnitType.PoundsPerCubicFeet, AppResources.UnitPoundsPerCubicFeet },
                { UnitType.Millimeter, AppResources.UnitMillimeter },
                { UnitType.KilogramsPerLiter, AppResources.UnitKilogramsPerLiter },
                { UnitType.Meter, AppResources.UnitMeter },
                { UnitType.SGN, AppResources.UnitSGN }
            };

        public UnitType ResolveUnitType(MeasurementSystem measurementSystem, MeasurementType measurementType)
        {
            // Both dictionary lookups must succeed. If either fails, for example for an unmapped
            // system, the fallback is returned.
            if (unitsMeasurementMapping.TryGetValue(measurementSystem, out var innerDictionary) &&
                innerDictionary.TryGetValue(measurementType, out var unitType))
            {
                return unitType;
            }
            else
            {
                // Handle the case when no matching unit type is found
                return UnitType.Nullable;
            }
        }

        public string ResolveUnitText(MeasurementSystem measurementSystem, MeasurementType measurementType)
        {
            if (unitsMeasurementMapping.TryGetValue(measurementSystem, out var innerDictionary) &&
                innerDictionary.TryGetValue(measurementType, out var unitType))
            {
                // Delegates to the unit overload, so a unit that is mapped above but has no label
                // yields an empty string.
                return this.ResolveUnitText(unitType);
            }
            else
            {
                // Handle the case when no matching unit type is found
                return string.Empty;
            }
        }

        public string ResolveUnitText(UnitType unitType)
        {
            if (unitTypeTextMapping.TryGetValue(unitType, out var unitText))
            {
                return unitText;
            }
            else
            {
                // Handle the case when no matching unit type is found
                return string.Empty;
            }
        }
    }
}
