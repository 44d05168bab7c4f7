/*
 * Static calculations for calibrating a spreader. CalculateSliderOpening maps a wanted rate to a
 * slider opening, either by interpolating a per-machine table of factor and opening rows or by
 * evaluating a regression polynomial. CalculateCalibrationFactorReverseLookUp runs the table the
 * other way. Both reduce rate, width and speed to one norm factor by dividing their product by
 * 1200. The other members correct a factor from a measurement, size a calibration run, convert
 * units and hold per-machine side-opening formulas; failures throw rather than set flags.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Selviria.SelmeRo.BasicCalculation.Public;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Selmero.Dotnet.CalibrationFactorCalculation.Models;

namespace Selmero.Dotnet.CalibrationFactorCalculation.Services
{
	public class CalibrationAidHelper
	{
		public static double CalculateSliderOpening(double workingWidth, double speed, double spreadVolume, double? calibrationFactor, string machineType, IEnumerable<SliderPositionFactor> sliderPositionFactors, SliderPositionFunctionDescription positionFunctionDescription = null)
		{
			var ejectRate = spreadVolume * workingWidth * speed;
			// A null calibration factor counts as 1: 300 × 24 × 12 = 86400, divided by 1.2 and
			// then by 1200, gives 60 as the value looked up.
			double normFactor = ejectRate / (calibrationFactor ?? 1) / 1200;
			double result;
			if (positionFunctionDescription == null)
			{
				if (sliderPositionFactors == null) throw new ArgumentNullException(nameof(sliderPositionFactors), "Position factors can't be null");
				// Machine types match case-insensitively, and a null machineType matches no row,
				// which ends in the ConstraintException below.
				var positionFactors = sliderPositionFactors.Where(x => machineType != null && x.machineType.ToLower().Equals(machineType.ToLower())).ToList();
				if (!positionFactors.Any()) throw new ConstraintException("No slider position factors couldn't be found");

				var maxFactor = positionFactors.Max(x => x.factor);
				// Only a norm factor strictly above the largest table factor takes this branch and
				// returns the opening of the row within 0.001 of that maximum; a value equal to it
				// is interpolated.
				if (maxFactor < normFactor)
				{
					var sliderPositionFactor = positionFactors.First(x => Math.Abs(x.factor - maxFactor) < 0.001);
					result = sliderPositionFactor.value;
				}
				else
				{
					result = positionFactors.Interpolate1D(x => x.factor, y => y.value, normFactor);
					if (double.IsNaN(result)) throw new Exception("slider position can't be NaN");
				}
			}
			else
			{
				if (string.IsNullOrEmpty(positionFunctionDescription.regressionFunc)) throw new ConstraintException("Regression Function can't be null");
				// The polynomial is evaluated before the bounds are checked in the order minX,
				// minY, maxX, maxY, and the first bound that is set and violated throws.
				result = new PolinominalFunction(positionFunctionDescription.regressionFunc).calculateFunc(normFactor);
				if (positionFunctionDescription.minX != null && normFactor < positionFunctionDescription.minX.GetValueOrDefault()) throw new ConstraintException("Norm factor is can't be smaller than min");
				if (positionFunctionDescription.minY != null && result < positionFunctionDescription.minY.GetValueOrDefault()) throw new ConstraintException("Slider position can't be smaller than min");
				if (positionFunctionDescription.maxX != null && normFactor > positionFunctionDescription.maxX.GetValueOrDefault()) throw new ConstraintException("Norm factor is can't be bigger than max");
				if (positionFunctionDescription.maxY != null && result > positionFunctionDescription.maxY.GetValueOrDefault()) throw new ConstraintException("Slider position can't be bigger than max");
			}
			return result;
		}

		/// <summary>
		/// Inverse of the table lookup: finds the norm factor for a given opening and divides the
		/// norm factor of the wanted rate by it. The result is the calibration factor. A zero rate,
		/// width or speed divides by zero.
		/// </summary>
		public static double CalculateCalibrationFactorReverseLookUp(double workingWidth, double speed, double spreadVolume, double sliderPosition, string machineType, IEnumerable<SliderPositionFactor> sliderPositionFactors)
		{
			double result;
			var normFactor = spreadVolume * workingWidth * speed / 1200;
			if (sliderPositionFactors == null) throw new ArgumentNullException(nameof(sliderPositionFactors), "Position factors can't be null");
			var positionFactors = sliderPositionFactors.Where(x => machineType != null && x.machineType.ToLower().Equals(machineType.ToLower())).ToList();
			if (!positionFactors.Any()) throw new ConstraintException("No slider position factors couldn't be found");

			var maxPosition = positionFactors.Max(x => x.value);
			// Columns are swapped here: openings are looked up and factors returned, and an
			// opening above the largest takes that row's factor.
			if (maxPosition < sliderPosition)
			{
				result = positionFactors.First(x => Math.Abs(x.value - maxPosition) < 0.001).factor;
			}
			else
			{
				result = positionFactors.Interpolate1D(x => x.value, y => y.factor, sliderPosition);
				if (double.IsNaN(result)) throw new Exception("norm factor can't be NaN");
			}

			// Norm factor 72 and a table factor of 60 give 1.2, and CalculateSliderOpening divides
			// 72 by 1.2 back to 60.
			return normFactor / result;
		}

		public static double CalculateNewCalibrationFactor(double oldCalibrationFactor, double measuredFlowRate, double expectedFlowRate)
		{
			// The measured-to-expected ratio is averaged with 1, so only half the deviation is
			// applied: old 1.0, measured 110, expected 100 give 1.05.
			var temp = measuredFlowRate / expectedFlowRate * 0.5 + 0.5;
			return oldCalibrationFactor * temp;
		}

		public static CalculationResult CalculateTimer(double bucketVolume, double wantedFlowRate, double bulkDensity)
		{
			var result = new CalculationResult
			{
				IsDefault = false
			};
			//erstmal in l/s umrechnen
			var temp = wantedFlowRate / bulkDensity / 60;
			// Rate 120 and density 1 give 2 per second, so a bucket of 100 takes 50 s.
			var resultInSeconds = bucketVolume / temp;
			if (resultInSeconds < 30)
			{
				result.Value = 30;
				result.IsDefault = true;
			}
			else
			{
				// Math.Round rounds midpoints to even, so 37.5 s and 42.5 s both become 40.
				result.Value = Math.Round(resultInSeconds / 5) * 5;
			}

			return result;
		}

		/// <summary>
		/// Inverse of CalculateTimer with no rounding or minimum: 2 per second over 45 s gives 90.
		/// </summary>
		public static double GetVolumeByTimer(double time, double wantedFlowRate, double bulkDensity)
		{
			var temp = wantedFlowRate / bulkDensity / 60;
			return temp * time;
		}

		public static CalculationResult CalculateLeastAmountInKg(double wantedFlowRate, double bulkDensity, double spreadVolume)
		{
			var l_Per_s = wantedFlowRate / bulkDensity / 60;
			var seconds = 30d; //root size
			// The run lasts 60 s below a spread volume of 250 and 52.5 s from 250 up.
			if (spreadVolume < 250) seconds *= 2;
			else
			{
				seconds *= 1.75;
			}
			// Bulk density cancels, leaving rate / 60 × seconds: rate 6 at volume 300 gives 5.25,
			// and rate 2 at volume 100 gives 2, which is raised to the 2.5 default.
			double result = l_Per_s * seconds* bulkDensity;
			if (result < 2.5) return new CalculationResult
			{
				Value = 2.5,
				IsDefault = true
			};
			return new CalculationResult
			{
				Value = result,
				IsDefault = false
			};
		}

		public static Func<double, double, double> ConvertKgInLiter => (kg, bulkDensity) => kg / bulkDensity;
		public static Func<double, double, double> ConvertLiterInKg => (liter, bulkDensity) => bulkDensity * liter;
		public static Func<double, double, double> ConvertToKgPerMin => (kg, timeInSeconds) => (kg / (timeInSeconds)) * 60;

		#region ZAX
		/// <summary>
		/// Each machine region holds one relation, factor = kg / seconds × constant, rearranged for
		/// time and kg: 11 kg in 20 s give 1.0395, and 11 kg at 1.0395 take 20 s.
		/// </summary>
		public static Func<double, double, double> CalcCalibrationFactorForZaxSideOpening => (kg, timeInSeconds) => (kg / timeInSeconds) * 1.89;
		public static Func<double, double, double> CalcTimeByCalibrationFactorZaxSideOpening => (kg, calFactor) => kg * 1.89 / calFactor;
		public static Func<double, double, double> CalcKgByCalibrationFactorZaxSideOpening => (time, calFactor) => calFactor * time / 1.89;
		#endregion

		#region ZAM
		public static Func<double, double, double> CalcCalibrationFactorForZamSideOpening => (kg, timeInSeconds) => (kg / timeInSeconds) * 2.2;
		public static Func<double, double, double> CalcTimeByCalibrationFactorZamSideOpening => (kg, calFactor) => kg * 2.2 / calFactor;
		public static Func<double, double, double> CalcKgByCalibrationFactorZamSideOpening => (time, calFactor) => calFactor * time / 2.2;
		#endregion

		#region ZAV
		public static Func<double, double, double> CalcCalibrationFactorForZavSideOpening => (kg, timeInSeconds) => (kg / timeInSeconds) * 0.65;
		public static Func<double, double, double> CalcTimeByCalibrationFactorZavSideOpening => (kg, calFactor) => kg * 0.65 / calFactor;
		public static Func<double, double, double> CalcKgByCalibrationFactorZavSideOpening => (time, calFactor) => calFactor * time / 0.65;
		#endregion
	}
}
