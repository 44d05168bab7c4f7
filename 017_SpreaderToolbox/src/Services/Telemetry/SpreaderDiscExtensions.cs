/*
 * Converts a SpreaderDisc to the calculation library's Discs value. TS10 maps to Ts1 and TS30 to
 * Ts3, sharing the results of TS1 and TS3, and any other value throws ArgumentOutOfRangeException.
 */
using System;
using Selviria.SelmeRo.SpreadTestCalculation.Public;

namespace SpreaderToolbox.Services.Telemetry
{
	public static class SpreaderDiscExtensions
	{
		public static Discs ToDiscValue(this SpreaderDisc disc)
		{
			return disc switch
			{
				SpreaderDisc.TS1 => Discs.Ts1,
				SpreaderDisc.TS2 => Discs.Ts2,
				SpreaderDisc.TS3 => Discs.Ts3,
				SpreaderDisc.TS20 => Discs.Ts20,
				SpreaderDisc.TS10 => Discs.Ts1,
				SpreaderDisc.TS30 => Discs.Ts3,
				_ => throw new ArgumentOutOfRangeException(nameof(disc), disc, $"{disc} is no valid {nameof(SpreaderDisc)} value")
			};
		}
	}
}
