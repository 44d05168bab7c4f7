/*
 * Returns the first recalculation entry whose disc type equals discType and whose material and
 * sample lists both contain the filter element's values; the receiver itself is not read.
 */
using System.Linq;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selmero.Dotnet.CalibrationFactorCalculation.Data;
using Selmero.Dotnet.CalibrationFactorCalculation.Models;

namespace Selmero.Dotnet.CalibrationFactorCalculation.Extensions
{
	public static class DiscReCalculationExtension
	{
		public static DiscReCalculation GetDiscAdjustment(this DiscReCalculation discReCalculation, string discType, AppFilterElement appFilterElement)
		{
			var collection = ZgBUltraReCalculationSource.DiscReCalculations;
			// A null element looks up null in both lists, and no match yields null.
			var result = collection.FirstOrDefault(x => x.DiscType == discType && x.MaterialTypes.Contains(appFilterElement?.materialType) && x.SampleTypes.Contains(appFilterElement?.sampleType));
			return result;
		}	
	}
}
