/*
 * Computes a slider opening for a kg/ha rate with the same norm factor, table interpolation and
 * regression polynomial as CalculateSliderOpening, but reports every failure through
 * SpreadVolumeControl flags instead of throwing. A missing table, no matching machine row, an
 * empty or failing regression and any bound hit all return IsValid false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selviria.SelmeRo.BasicCalculation.Public;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Selmero.Dotnet.CalibrationFactorCalculation.Extensions;
using Selmero.Dotnet.CalibrationFactorCalculation.Models;
using SpreadVolumeControl = Selmero.Dotnet.CalibrationFactorCalculation.Models.SpreadVolumeControl;

namespace Selmero.Dotnet.CalibrationFactorCalculation.Services
{
	public static class SliderPositionCalculation
	{
		/// <param name="workingWidth">in m</param>
		/// <param name="speed">in km/h</param>
		/// <param name="kgHa">in kg/ha</param>
		public static SpreadVolumeControl GetSliderPosition(IEnumerable<SliderPositionFactor> sliderPositionFactors, string machineType,
			double workingWidth, double speed, double kgHa, double? calibrationFactor, SliderPositionFunctionDescription positionFunctionDescription)
		{
			var ejectRate = kgHa * workingWidth * speed;
			var normFactor = ejectRate / (calibrationFactor ?? 1) / 1200;
			if (positionFunctionDescription == null)
			{
				if (sliderPositionFactors == null) return new SpreadVolumeControl
				{
					IsValid = false
				};
				var positionFactors = sliderPositionFactors.Where(x => machineType != null && x.machineType.ToLower().Equals(machineType.ToLower())).ToList();
				if (!positionFactors.Any()) return new SpreadVolumeControl
				{
					IsValid = false
				};
				// On overflow the opening of the largest table factor is returned. Unlike the
				// throwing variant, the limit itself already counts as over.
				if (normFactor >= positionFactors.Max(x => x.factor)) return new SpreadVolumeControl
				{
					IsValid = false,
					IsMax = true,
					SliderPosition = positionFactors.MaxBy(x => x.factor).value
				};
				// A NaN interpolation gives IsValid false and a null position; IsMin stays unset
				// on the table path.
				var result = positionFactors.Interpolate1D(x => x.factor, y => y.value, normFactor);
				return new SpreadVolumeControl
				{
					IsMax = false,
					IsValid = !double.IsNaN(result),
					SliderPosition = !double.IsNaN(result) ? result : (double?)null
				};
			}

			if (string.IsNullOrEmpty(positionFunctionDescription.regressionFunc)) return new SpreadVolumeControl
			{
				IsValid = false
			};

			double? result2 = null;
			try
			{
				// Any exception from parsing or evaluating the regression string becomes an
				// invalid result with no limit flags.
				result2 = new PolinominalFunction(positionFunctionDescription?.regressionFunc)?.calculateFunc(normFactor);
			}
			catch (Exception)
			{
				return new SpreadVolumeControl {IsValid = false};
			}

			// The first bound hit, checked in the order minX, minY, maxX, maxY, returns with the
			// computed position kept so callers see the out-of-range value. A valid regression
			// result leaves IsMax and IsMin null.
			if (positionFunctionDescription.minX != null && normFactor < positionFunctionDescription.minX.GetValueOrDefault()) return new SpreadVolumeControl {IsMin = true, SliderPosition = result2, IsValid = false};
			if (positionFunctionDescription.minY != null && result2 < positionFunctionDescription.minY.GetValueOrDefault()) return new SpreadVolumeControl {IsMin = true, SliderPosition = result2, IsValid = false};
			if (positionFunctionDescription.maxX != null && normFactor > positionFunctionDescription.maxX.GetValueOrDefault()) return new SpreadVolumeControl {IsMax = true, SliderPosition = result2, IsValid = false};
			if (positionFunctionDescription.maxY != null && result2 > positionFunctionDescription.maxY.GetValueOrDefault()) return new SpreadVolumeControl {IsMax = true, SliderPosition = result2, IsValid = false};
			return new SpreadVolumeControl
			{
				IsValid = true,
				SliderPosition = result2
			};
		}
	}
}
