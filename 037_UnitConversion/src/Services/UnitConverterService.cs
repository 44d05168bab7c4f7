/*
 * Converts single values between metric and imperial units by scaling with fixed ratio constants
 * and keeps no other state. Some reverse conversions divide by the forward ratio, while others
 * multiply by a separate rounded reciprocal constant, so a round trip can differ slightly from the
 * input.
 */
using Unit_Conversion.DependencyServices.ServiceInterfaces;
using Unit_Conversion.Enums;

namespace Unit_Conversion.Services
{
    public class UnitConverterService : IUnitConverterService
    {
        /// <summary>
        /// Feet in one meter, so 2 m gives 6.5616798 ft. ConvertFeetToMeters divides by it.
        /// </summary>
        private const double METER_TO_FEET_RATIO = 3.2808399;
        /// <summary>
        /// Miles in one kilometer, so 100 km/h gives 62.1371192 mph. The reverse divides by it.
        /// </summary>
        private const double KILOMETERS_TO_MILES_RATIO = 0.621371192;
        /// <summary>
        /// 100 kg/ha gives 89.2179122 lb/ac, and the reverse divides by this ratio.
        /// </summary>
        private const double KILOGRAMS_PER_HECTARE_TO_POUNDS_PER_ACRE_RATIO = 0.892179122;
        private const double KILOGRAMS_PER_LITER_TO_POUNDS_PER_GALLON_RATIO = 8.3454063545262;
        /// <summary>
        /// Rounded reciprocal of the ratio above, used by multiplication rather than division.
        /// </summary>
        private const double POUNDS_PER_GALLON_TO_KILOGRAMS_PER_LITER_RATIO = 0.1198264;
        /// <summary>
        /// The reverse divides by this ratio, so 62.42796061275017 lb/ft³ gives 1 kg/L.
        /// </summary>
        private const double KILOGRAMS_PER_LITER_TO_POUNDS_PER_CUBIC_FEET_RATIO = 62.42796061275017;
        private const double MILLIMETERS_TO_INCHES_RATIO = 0.0393701;
        private const double INCHES_TO_MILLIMETERS_RATIO = 25.4;
        /// <summary>
        /// Pounds in one kilogram, so 10 kg gives 22.0462 lb. ConvertPoundsToKilogram divides by
        /// it.
        /// </summary>
        private const double KILOGRAMS_PER_POUNDS_RATIO = 2.20462;
        /// <summary>
        /// SGN is 100 times millimeters, so 3.2 mm gives 320, and 320 SGN times 0.01 gives back 3.2
        /// mm.
        /// </summary>
        private const double MILLIMETERS_TO_SGN_RATIO = 100;
        private const double SGN_TO_MILLIMETERS_RATIO = 0.01;
        private const double KILOGRAMS_PER_MINUTE_TO_POUNDS_PER_MINUTE_RATIO = 2.20462;
        /// <summary>
        /// Both volume ratios are applied by multiplication. 10 L gives 2.64172 gal, and 10 gal
        /// gives 37.8541 L.
        /// </summary>
        private const double LITER_TO_GALLON = 0.264172;
        private const double GALLON_TO_LITER = 3.78541;

        public double ConvertKilogramsPerLiterToPoundsPerGallon(double value)
        {
            return value * KILOGRAMS_PER_LITER_TO_POUNDS_PER_GALLON_RATIO;
        }

        public double ConvertPoundsPerGallonToKilogramsPerLiter(double value)
        {
            return value * POUNDS_PER_GALLON_TO_KILOGRAMS_PER_LITER_RATIO;
        }

        public double ConvertMillimetersToInches(double value)
        {
            return value * MILLIMETERS_TO_INCHES_RATIO;
        }

        public double ConvertInchesToMillimeters(double value)
        {
            return value * INCHES_TO_MILLIMETERS_RATIO;
        }

        public double ConvertMetersToFeet(double value)
        {
            return value * METER_TO_FEET_RATIO;
        }

        public double ConvertFeetToMeters(double value)
        {
            // Zero returns 0 directly, and any other value is divided by the feet ratio, so
            // 6.5616798 ft gives 2 m. The same pattern is used for mph, lb/ac and pounds.
            return value == 0 ? 0 : value / METER_TO_FEET_RATIO;
        }

        public double ConvertKilometersPerHourToMilesPerHour(double value)
        {
            return value * KILOMETERS_TO_MILES_RATIO;
        }

        public double ConvertMilesPerHourToKilometersPerHour(double value)
        {
            return value == 0 ? 0 : value / KILOMETERS_TO_MILES_RATIO;
        }

        public double ConvertKilogramsPerHectareToPoundsPerAcre(double value)
        {
            return value * KILOGRAMS_PER_HECTARE_TO_POUNDS_PER_ACRE_RATIO;
        }

        public double ConvertPoundsPerAcreToKilogramsPerHectare(double value)
        {
            return value == 0 ? 0 : value / KILOGRAMS_PER_HECTARE_TO_POUNDS_PER_ACRE_RATIO;
        }

        public double ConvertKilogramsPerLiterToPoundsPerCubicFeet(double value)
        {
            return value * KILOGRAMS_PER_LITER_TO_POUNDS_PER_CUBIC_FEET_RATIO;
        }

        public double ConvertPoundsPerCubicFeetToKilogramsPerLiter(double value)
        {
            return value / KILOGRAMS_PER_LITER_TO_POUNDS_PER_CUBIC_FEET_RATIO;
        }

        public double ConvertKilogramToPounds(double value)
        {
            return value * KILOGRAMS_PER_POUNDS_RATIO;
        }

        public double ConvertPoundsToKilogram(double value)
        {
            return value == 0 ? 0 : value / KILOGRAMS_PER_POUNDS_RATIO;
        }

        public double ConvertMillimetersToSgn(double value)
        {
            return value * MILLIMETERS_TO_SGN_RATIO;
        }

        public double ConvertSgnToMillimeters(double value)
        {
            return value * SGN_TO_MILLIMETERS_RATIO;
        }

        public double ConvertKilogramsPerMinuteToPoundsPerMinute(double value)
        {
            return value * KILOGRAMS_PER_MINUTE_TO_POUNDS_PER_MINUTE_RATIO;
        }

        public double ConvertPoundsPerMinuteToKilogramsPerMinute(double value)
        {
            // Divides by the same 2.20462 ratio, so 22.0462 lb/min gives 10 kg/min.
            return value / KILOGRAMS_PER_MINUTE_TO_POUNDS_PER_MINUTE_RATIO;
        }

        public double ConvertLiterToGallon(double value)
        {
            return value * LITER_TO_GALLON;
        }

        public double ConvertGallonToLiter(double value)
        {
            return value * GALLON_TO_LITER;
        }
    }
}
