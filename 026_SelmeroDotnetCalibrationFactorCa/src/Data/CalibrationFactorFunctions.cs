/*
 * Maps a flow rate to a value through fixed linear formulas, one per variant; the U and F variants
 * reuse the M and X lines rather than having their own coefficients.
 */
using System;

namespace Selmero.Dotnet.CalibrationFactorCalculation.Data
{
	public static class CalibrationFactorFunctions
	{
		#region functions
		public static Func<double, double> ZaTsFunc => flowRate => 0.1591 * flowRate + 0.1539;
		public static Func<double, double> ZaVFunc => flowRate => 0.1438 * flowRate + 0.1495;
		public static Func<double, double> ZaMFunc => flowRate => 0.1097 * flowRate + 0.3071;
		public static Func<double, double> ZaMuFunc => flowRate => 0.1000 * flowRate + 0.3699;
		public static Func<double, double> ZaXFunc => flowRate => 0.0859 * flowRate + 0.5510;
		/// <summary>
		/// Example: flow 10 gives ZaM 1.4041, so ZaU is 1.54451.
		/// </summary>
		public static Func<double, double> ZaUFunc => flowRate => ZaMFunc(flowRate) * 1.1;
		public static Func<double, double> ZaFFunc => flowRate => ZaXFunc(flowRate);
		public static Func<double, double> ZaOcFunc => flowRate => 0.1988 * flowRate - 0.1867;
		#endregion
	}
}
