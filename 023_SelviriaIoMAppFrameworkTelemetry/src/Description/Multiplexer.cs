using System;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Description
{
    /// <summary>
    /// The first byte of a payload, telling apart the messages that share one identifier. Signal
    /// fields therefore start at bit 8 or later.
    /// </summary>
    public readonly struct Multiplexer : IEquatable<Multiplexer>
    {
        public Multiplexer(byte value)
        {
            Value = value;
        }

        public byte Value { get; }

        public static Multiplexer FromPayload(byte[] payload) => new Multiplexer(payload[0]);

        public bool Equals(Multiplexer other) => Value == other.Value;

        public override bool Equals(object obj) => obj is Multiplexer other && Equals(other);

        public override int GetHashCode() => Value.GetHashCode();

        public override string ToString() => $"0x{Value:X2}";

        public static bool operator ==(Multiplexer left, Multiplexer right) => left.Equals(right);

        public static bool operator !=(Multiplexer left, Multiplexer right) => !left.Equals(right);
    }
}
