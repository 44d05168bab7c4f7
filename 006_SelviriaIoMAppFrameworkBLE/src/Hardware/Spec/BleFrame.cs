/*
 * Holds one received BLE frame as raw bytes plus a tick timestamp. It splits the bytes into a
 * leading start mark and the remaining payload, and compares frames by both timestamp and data.
 */
using System;
using System.Text;

namespace Selviria.IoM.AppFramework.BLE.Hardware.Spec {
	public readonly struct BleFrame : IEquatable<BleFrame> {
		public BleFrame(ReadOnlyMemory<byte> data, long timestamp) {
			Data = data;
			Timestamp = timestamp;
		}

		/// <summary>
		/// A frame read now: stamped with the current time in UTC ticks.
		/// </summary>
		public BleFrame(ReadOnlyMemory<byte> data) : this(data, DateTimeOffset.UtcNow.Ticks) {
		}

		public long Timestamp { get; }

		/// <summary>
		/// An empty frame reports 0xFF rather than throwing.
		/// </summary>
		public byte StartMark => Data.Length > 0 ? Data.Span[0] : (byte)0xFF;

		public ReadOnlyMemory<byte> Data { get; }

		/// <summary>
		/// Everything after the start mark; a frame of zero or one byte yields an empty payload.
		/// </summary>
		public ReadOnlyMemory<byte> Payload => Data.Length > 1 ? Data.Slice(1, Data.Length-1) : ReadOnlyMemory<byte>.Empty;

		public override string ToString() {
			StringBuilder builder = new StringBuilder();
			// Each byte becomes two uppercase hex digits, so bytes 0A FF print as "0AFF received
			// <ticks>".
			foreach (byte b in Data.Span) {
				builder.AppendFormat("{0:X2}", b);
			}

			builder.Append(" received ");
			builder.Append(Timestamp);

			return builder.ToString();
		}

		public bool Equals(BleFrame other) {
			return Timestamp == other.Timestamp && Equals(Data, other.Data);
		}

		public override bool Equals(object obj) {
			return obj is BleFrame other && Equals(other);
		}

		public override int GetHashCode() {
			return HashCode.Combine(Timestamp, Data);
		}

		public static bool operator ==(BleFrame left, BleFrame right) {
			return left.Equals(right);
		}

		public static bool operator !=(BleFrame left, BleFrame right) {
			return !left.Equals(right);
		}
	}
}
