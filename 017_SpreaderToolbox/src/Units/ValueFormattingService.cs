/*
 * Turns a stored value into display text with its unit for the chosen measurement system.
 * FormatValueWithUnit converts the value only for the imperial system. It then asks the unit
 * resolver for the unit and its label, picks a format pattern from the measurement type and unit,
 * and fills in the number and the label. ConvertValue converts diameters between millimeters and
 * SGN, and bulk densities between kilograms per liter and pounds per cubic foot. The target system
 * decides the direction, and any other measurement type throws ConversionNotDefinedException.
 */
using System;
using System.Collections.Generic;
using SpreaderToolbox.Exceptions;
using Unit_Conversion.DependencyServices.ServiceInterfaces;
using Unit_Conversion.Enums;

namespace SpreaderToolbox.Units
{
    public class ValueFormattingService : IValueFormattingService
    {
        /// <summary>
        /// These are composite format patterns: index 0 is the number and index 1 is the unit
        /// label. The "0.#" part keeps at most one decimal.
        /// </summary>
        private static readonly string UNIT_APPENDED_WITH_SPACING = "{0:0.#} {1}";
        private static readonly string UNIT_PREPENDED_WITH_SPACING = "{1} {0:0.#}";
        private static readonly string UNIT_PREPENDED_WITH_SPACING_NO_DECIMALS = "{1} {0:0}";
        private static readonly string UNIT_APPENDED_NO_SPACING = "{0:0.#}{1}";
        private static readonly string UNIT_PREPENDED_NO_SPACING = "{1}{0:0.#}";

        private readonly IUnitResolverService unitResolverService;
        private readonly IUnitConverterService unitConverterService;

        public ValueFormattingService(IUnitResolverService unitResolverService, IUnitConverterService unitConverterService)
        {
            this.unitResolverService = unitResolverService;
            this.unitConverterService = unitConverterService;
        }
        
        public string FormatValueWithUnit(MeasurementSystem measurementSystem, double? value, MeasurementType measurementType)
        {
            double? convertedValue = value;
            // Metric values are formatted without conversion. An imperial DISTANCE throws inside
            // ConvertValue, which has no distance case.
            if (measurementSystem == MeasurementSystem.IMPERIAL)
                convertedValue = ConvertValue(measurementSystem, value, measurementType);
            
            var unitType = unitResolverService.ResolveUnitType(measurementSystem, measurementType);

            var format = GetFormat(measurementType, unitType);

            var unitText = unitResolverService.ResolveUnitText(unitType);

            // A null value formats as an empty number, leaving only the spacing and the label.
            return string.Format(format, convertedValue, unitText);
        }

        /// <summary>
        /// Starts from the appended pattern with one decimal. Bulk density widens it to two
        /// decimals, so 1.234 shows as 1.23. SGN is checked last and replaces whatever was chosen
        /// with the label-first, whole-number pattern, so 12.6 becomes the label followed by 13.
        /// </summary>
        private string GetFormat(MeasurementType measurementType, UnitType unitType)
        {
            string format = UNIT_APPENDED_WITH_SPACING;

            if (measurementType == MeasurementType.BULKDENSITY)
                format = format.Replace("#", new string('#', 2));

            if (unitType == UnitType.SGN)
                format = UNIT_PREPENDED_WITH_SPACING_NO_DECIMALS;

            return format;
        }

        /// <summary>
        /// The target system decides the direction. IMPERIAL converts millimeters and kilograms per
        /// liter into SGN and pounds per cubic foot, and METRIC does the reverse. A null value is
        /// converted as 0.
        /// </summary>
        public double? ConvertValue(MeasurementSystem measurementSystem, double? value, MeasurementType measurementType)
        {
            double? convertedValue = null;

            if (measurementSystem == MeasurementSystem.IMPERIAL)
            {
                switch (measurementType)
                {
                    case MeasurementType.DIAMETER:
                        convertedValue = unitConverterService.ConvertMillimetersToSgn(value.GetValueOrDefault());
                        break;
                    case MeasurementType.BULKDENSITY:
                        convertedValue = unitConverterService.ConvertKilogramsPerLiterToPoundsPerCubicFeet(value.GetValueOrDefault());
                        break;
                }
            }
            
            if (measurementSystem == MeasurementSystem.METRIC)
            {
                switch (measurementType)
                {
                    case MeasurementType.DIAMETER:
                        convertedValue = unitConverterService.ConvertSgnToMillimeters(value.GetValueOrDefault());
                        break;
                    case MeasurementType.BULKDENSITY:
                        convertedValue = unitConverterService.ConvertPoundsPerCubicFeetToKilogramsPerLiter(value.GetValueOrDefault());
                        break;
                }
            }

            // convertedValue stays null when no case matched, for example DISTANCE in either
            // system.
            if (convertedValue == null)
                throw new ConversionNotDefinedException("The passed MeasurementSystem and MeasurementType have no defined conversion.");

            return convertedValue;
        }
    }
}
