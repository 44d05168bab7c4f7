/*
 * Carries two nullable-integer mapping functions, a long and a short one.
 */
using System;

namespace Selmero.Dotnet.CalibrationFactorCalculation.Models
{
	public class DiscAdjustment
	{
		public Func<int?, int?> TransformationFuncLong { get; set; }
		public Func<int?, int?> TransformationFuncShort { get; set; }
	}
}
