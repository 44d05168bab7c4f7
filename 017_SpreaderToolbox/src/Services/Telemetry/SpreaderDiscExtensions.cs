using System;
using Selviria.SelmeRo.SpreadTestCalculation.Public;

namespace SpreaderToolbox.Services.Telemetry
{
	public static class SpreaderDiscExtensions
	{
		/// <summary>
		/// TS10 and TS30 reuse the calculation discs of TS1 and TS3. Any other value throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public static Discs ToDiscValue(this SpreaderDisc disc)
		{
			return disc switch
			{
				SpreaderDisc.TS1 => Discs.u1,
				SpreaderDisc.TS2 => Discs.u2,
				SpreaderDisc.TS3 => Discs.u3,
				SpreaderDisc.TS20 => Discs.Ursus_Streu_teller,
				SpreaderDisc.TS10 => Discs.u1,
				SpreaderDisc.TS30 => Discs.u3,
				_ => throw new ArgumentOutOfRangeException(nameof(disc), disc, $"{disc} is no valid {nameof(SpreaderDisc)} value")
			};
		}
	}
}
