/*
 * Holds shared SignalUnit instances that telemetry descriptions can reference, each wrapping the
 * unit text for one kind of signal.
 */
using Selviria.IoM.AppFramework.Telemetry.Core.Description;

namespace SpreaderToolbox.Services.Telemetry
{
	public static class SpreaderSignalUnit
	{
		public readonly static SignalUnit NONE = new(string.Empty);
		/// <summary>
		/// UNKNOWN is a separate instance from NONE and carries the literal text UNKNOWN.
		/// </summary>
		public readonly static SignalUnit UNKNOWN = new("UNKNOWN");

		public readonly static SignalUnit SPEED_METER_PER_SECOND = new("m/s");
		public readonly static SignalUnit ANGLE_DEGREE = new("°");
		public readonly static SignalUnit ROTATION_REVOLUTIONS_PER_MINUTE = new("u/min");
		public readonly static SignalUnit RELATIVE_PERCENT = new("%");
		public readonly static SignalUnit DISTANCE_METERS = new("m");
		/// <summary>
		/// Unlike the physical units around it, this unit is a count whose text is a word.
		/// </summary>
		public readonly static SignalUnit QUANTITY_TRAMLINES = new("Tramlines");
		public readonly static SignalUnit TIME_SECONDS = new("s");
		public readonly static SignalUnit TIME_MILLISECONDS = new("ms");
	}
}
