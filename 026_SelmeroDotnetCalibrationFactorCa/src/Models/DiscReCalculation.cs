/*
 * Adds the disc type, material and sample lists that GetDiscAdjustment matches on, plus a note.
 */
using System.Collections.Generic;

namespace Selmero.Dotnet.CalibrationFactorCalculation.Models
{
	public sealed class DiscReCalculation : DiscAdjustment
	{
		public List<string> MaterialTypes { get; set; }
		public List<string> SampleTypes { get; set; }
		public string DiscType { get; set; }
		public string Note { get; set; }
	}
}
