/*
 * Holds a computed number and whether a fallback default replaced it.
 */
namespace Selmero.Dotnet.CalibrationFactorCalculation.Models
{
	public class CalculationResult
	{
		public double? Value { get; set; }
		public bool IsDefault { get; set; }
	}
}
