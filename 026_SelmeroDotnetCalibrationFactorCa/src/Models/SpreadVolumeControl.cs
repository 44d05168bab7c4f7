/*
 * Result of a slider computation: gear, opening, limit flags and validity, all nullable.
 */
namespace Selmero.Dotnet.CalibrationFactorCalculation.Models
{
	public class SpreadVolumeControl
	{
		public int? GearPosition { get; set; }
		public double? SliderPosition { get; set; }
		public bool? IsMax { get; set; }
		public bool? IsMin { get; set; }
		public bool? IsValid { get; set; }
	}
}
