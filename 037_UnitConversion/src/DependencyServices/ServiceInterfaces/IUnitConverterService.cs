/*
 * Declares paired forward and reverse conversions between metric and imperial units for density,
 * length, speed, application rate, mass, mass flow and volume, plus millimeters to and from size
 * guide number. Each method takes and returns a plain double that carries no unit, so callers must
 * track which unit a value is in.
 */
namespace Unit_Conversion.DependencyServices.ServiceInterfaces
{
    public interface IUnitConverterService
    {
        double ConvertKilogramsPerLiterToPoundsPerGallon(double value);
        double ConvertPoundsPerGallonToKilogramsPerLiter(double value);
        double ConvertKilogramsPerLiterToPoundsPerCubicFeet(double value);
        double ConvertPoundsPerCubicFeetToKilogramsPerLiter(double value);
        double ConvertMillimetersToInches(double value);
        double ConvertInchesToMillimeters(double value);
        double ConvertMetersToFeet(double value);
        double ConvertFeetToMeters(double value);
        double ConvertKilometersPerHourToMilesPerHour(double value);
        double ConvertMilesPerHourToKilometersPerHour(double value);
        double ConvertKilogramsPerHectareToPoundsPerAcre(double value);
        double ConvertPoundsPerAcreToKilogramsPerHectare(double value);
        double ConvertKilogramToPounds(double value);
        double ConvertPoundsToKilogram(double value);
        double ConvertMillimetersToSgn(double value);
        double ConvertSgnToMillimeters(double value);
        double ConvertKilogramsPerMinuteToPoundsPerMinute(double value);
        double ConvertPoundsPerMinuteToKilogramsPerMinute(double value);
        double ConvertLiterToGallon(double value);
        double ConvertGallonToLiter(double value);
    }
}
