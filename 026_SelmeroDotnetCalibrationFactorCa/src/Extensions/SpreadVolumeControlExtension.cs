/*
 * Turns width, speed, rate and bulk density into a gear and slider position, writing onto and
 * returning the same object.
 */
using Selmero.Dotnet.CalibrationFactorCalculation.Models;

namespace Selmero.Dotnet.CalibrationFactorCalculation.Extensions
{
	public static class SpreadVolumeControlExtension
	{
		public static SpreadVolumeControl GetZgBSlider(this SpreadVolumeControl spreadVolumeControl,
			double workingWidth, double speed, double kgHa, double bulkDensity)
		{
			var positionFactor = workingWidth * speed * kgHa / (3700 * bulkDensity);
			// Factors above 50 switch to gear 2 and are halved: width 24, speed 12, 300 kg/ha,
			// density 1 give 23.35 in gear 1, while 200 becomes 100, which exceeds 68 and is
			// capped with IsMax set.
			var gear = positionFactor > 50 ? 2 : 1;
			positionFactor /= gear;
			if (positionFactor > 68)
			{
				positionFactor = 68;
				spreadVolumeControl.GearPosition = 2;
				spreadVolumeControl.SliderPosition = positionFactor;
				spreadVolumeControl.IsMax = true;
				spreadVolumeControl.IsValid = false;
				return spreadVolumeControl;
			}

			spreadVolumeControl.GearPosition = gear;
			spreadVolumeControl.SliderPosition = positionFactor;
			spreadVolumeControl.IsMax = false;
			spreadVolumeControl.IsValid = true;
			return spreadVolumeControl;
		}
	}
}
