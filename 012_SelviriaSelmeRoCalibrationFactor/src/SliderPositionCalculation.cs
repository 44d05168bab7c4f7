/*
 * Picks a spreader slider position for a target application rate, either by interpolating a
 * per-machine table of factor and position pairs or by evaluating a regression polynomial with
 * optional X and Y bounds. Both paths use one factor computed from rate, width, speed and
 * calibration factor. The result is a SpreadVolumeControl whose isValid, isMin and isMax flags
 * tell the caller whether the position can be used.
 */
using Selviria.SelmeRo.BasicCalculation.Public;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using System;
using System.Linq;
using System.Collections.Generic;

namespace Selviria.SelmeRo.CalibrationFactorCalculation
{
    public static class SliderPositionCalculation
    {

        /// <summary>
        /// Auswahl des passenden Schieberstandes
        /// </summary>
        public static SpreadVolumeControl GetSliderPosition(IEnumerable<SliderPositionFactor> sliderPositionFactors, string machineType, double workingWidth, double speed, double kgHa, double? calibrationFactor, SliderPositionFunctionDescription positionFunctionDescription)
        {
            double sollmenge = kgHa * workingWidth * speed; //kg/h

            // A missing calibration factor counts as 1. For example, 200 kg/ha, 24 m and 12 km/h
            // give 57600, and 57600 / 1 / 1200 = 48.
            double faktor = sollmenge / (calibrationFactor ?? 1d) / 1200d;

            // A function description takes precedence, so the table path runs only when no
            // description is passed.
            if ( positionFunctionDescription == null)
            {
                if (sliderPositionFactors == null)
                {
                    return new SpreadVolumeControl { isValid = false };
                }

                // Machine types match case-insensitively, and a null machineType matches no row,
                // so the result is invalid.
                var localSliderPositionFactors = sliderPositionFactors.Where(x =>
                machineType != null && (x.machineType).ToLower().Equals(machineType.ToLower())).ToList();

                if (!localSliderPositionFactors.Any())
                {
                    return new SpreadVolumeControl { isValid = false };
                }

                // A factor at or above the table's largest factor is not extrapolated; it returns
                // the position of that top row, flagged max and invalid.
                if (faktor >= localSliderPositionFactors.Max(x => x.factor))
                {
                    return new SpreadVolumeControl { isValid = false, isMax= true, sliderPosition = localSliderPositionFactors.MaxBy(x => x.factor).value };
                }

                var sliderPosition = localSliderPositionFactors.Interpolate1D(
                        x => x.factor,
                        y => y.value,
                        faktor
                    );


                // Interpolate1D reports failure as NaN, which becomes a null position with isValid
                // false.
                return new SpreadVolumeControl { isMax = false, sliderPosition = Double.IsNaN(sliderPosition)?null:(double?)sliderPosition, isValid = !Double.IsNaN(sliderPosition) };
            } else
            {
                if (String.IsNullOrEmpty(positionFunctionDescription.regressionFunc))
                {
                    return new SpreadVolumeControl { isValid = false };
                }

                double? sliderPosition = null;
                // If the regression string cannot be parsed or evaluated, the result is invalid
                // and has no position.
                try
                {
                    var func = new PolinominalFunction(positionFunctionDescription?.regressionFunc);
                    sliderPosition = func?.calculateFunc(faktor);
                }
                catch (Exception)
                {
                    return new SpreadVolumeControl { isValid = false };
                }

                // Bounds are checked in the order minX, minY, maxX, maxY, and the first one
                // violated decides the result. Out-of-range results keep the computed position so
                // it can still be shown. A null position makes the lifted Y comparisons false, so
                // it passes those checks.
                if (positionFunctionDescription.minX != null)
                {
                    if (faktor < positionFunctionDescription.minX)
                    {
                        return new SpreadVolumeControl { isMin = true,  sliderPosition = sliderPosition, isValid = false };
                    }
                }

                if (positionFunctionDescription.minY != null)
                {
                    if (sliderPosition < positionFunctionDescription.minY)
                    {
                        return new SpreadVolumeControl { isMin = true, sliderPosition = sliderPosition, isValid = false };
                    }
                }

                if (positionFunctionDescription.maxX != null)
                {
                    if (faktor > positionFunctionDescription.maxX)
                    {
                        return new SpreadVolumeControl { isMax = true, sliderPosition = sliderPosition, isValid = false };
                    }
                }
                if (positionFunctionDescription.maxY != null)
                {
                    if (sliderPosition > positionFunctionDescription.maxY)
                    {
                        return new SpreadVolumeControl { isMax = true, sliderPosition = sliderPosition, isValid = false };
                    }
                }
                return new SpreadVolumeControl { isValid = true, sliderPosition = sliderPosition };
            }
        }

    }
}
