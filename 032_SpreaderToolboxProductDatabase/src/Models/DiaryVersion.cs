using System;
using System.Globalization;

namespace SpreaderToolbox.ProductDatabase.Models
{
    /// <summary>
    /// A diary version
    /// </summary>
    public readonly struct DiaryVersion : IEquatable<DiaryVersion>
    {
        /// <summary>
        /// The special value describing a change that was made by the current machine
        /// </summary>
        public const ulong MODIFIED_ON_MACHINE = 0;

        //Takes the 2020-01-01 00:00:00 UTC as a reference point for diary versions.
        //This will give us the least amount of time before overflowing the value.
        private static readonly DateTimeOffset REFERENCE_TIMESTAMP = new DateTimeOffset(2020, 1, 1, 0, 0, 0, TimeSpan.Zero);

        /// <summary>
        /// On a little-endian host, byte 3 is the most significant byte, so the revision flag is
        /// bit 30 of the stored int. A version must stay below 2^30 = 1,073,741,824 seconds, about
        /// 34 years after the reference, or its own bit 30 is lost to the flag.
        /// </summary>
        private const byte PRODUCTPROPERTY_INDEX_FLAGS = 3;
        private const byte PRODUCTPROPERTY_FLAG_IS_REVISION = 0b0100_0000;

        /// <summary>
        /// Zero is also this struct's default, and it equals MODIFIED_ON_MACHINE.
        /// </summary>
        private readonly ulong value;

        /// <summary>
        /// Constructs a new diary version
        /// </summary>
        public DiaryVersion()
        {
            //We're creating diary version from the current timestamp
            var delta = DateTimeOffset.UtcNow - REFERENCE_TIMESTAMP;
            // The cast drops fractional seconds, so versions made within the same second are
            // equal.
            value = (ulong)delta.TotalSeconds;
        }

        /// <summary>
        /// Constructs a diary version from a ulong
        /// </summary>
        public DiaryVersion(ulong value) => this.value = value;

        /// <summary>
        /// Constructs a diary version from an int
        /// </summary>
        public DiaryVersion(int value)
        {
            if (value < 0)
            {
                throw new ArgumentException("A diary version can't be a negative value", nameof(value));
            }

            this.value = (ulong)value;
        }

        /// <summary>
        /// Creates a diary version from a product property
        /// </summary>
        public static DiaryVersion FromProductProperty(ReadOnlySpan<byte> value)
        {
            // Only the first four bytes are read. Any further bytes are ignored.
            if (value.Length < sizeof(int))
            {
                throw new ArgumentException($"Expected at least {sizeof(int)} bytes but got {value.Length}", nameof(value));
            }

            //we can't be sure that the front end is using the correct flags or not. As such, we want to be
            //able to handle the cases where the flag is set or not.
            var sticksFlags = value[PRODUCTPROPERTY_INDEX_FLAGS];
            if ((sticksFlags & PRODUCTPROPERTY_FLAG_IS_REVISION) == PRODUCTPROPERTY_FLAG_IS_REVISION)
            {
                // The span is read-only, so the flag is cleared on a copy.
                var fixedBytes = value.ToArray();
                fixedBytes[PRODUCTPROPERTY_INDEX_FLAGS] = (byte)(sticksFlags ^ PRODUCTPROPERTY_FLAG_IS_REVISION); //xor with the flag to unset it

                // This reads as signed, so a value whose top bit is set throws in the int
                // constructor.
                var v = BitConverter.ToInt32(fixedBytes);
                return new DiaryVersion(v);
            }

            // Without the flag, the bytes are read unsigned, so this path never throws.
            var uv = BitConverter.ToUInt32(value);
            return new DiaryVersion(uv);
        }

        /// <summary>
        /// Converts the diary version to a value that can be stored in the product properties
        /// </summary>
        public ReadOnlyMemory<byte> ToProductProperty()
        {
            // The cast keeps only the low 32 bits. Example: 100 gives bytes 64 00 00 00, byte 3
            // becomes 0x40, and reading back clears the flag to give 100 again.
            var bytes = BitConverter.GetBytes((int)value);

            //We're required to make sure that the two bytes at .CP_Sticks is set to `1` so
            //the front end knows that it's a revision version.
            //See ProductProperty.cs@1.3.0 line 27.
            bytes[PRODUCTPROPERTY_INDEX_FLAGS] |= PRODUCTPROPERTY_FLAG_IS_REVISION;

            return bytes;
        }

        /// <summary>
        /// Gets the underlying value
        /// </summary>
        public static explicit operator ulong(DiaryVersion version) => version.value;

        /// <inheritdoc />
        public override string ToString() => value.ToString(CultureInfo.InvariantCulture);

        /// <inheritdoc />
        public bool Equals(DiaryVersion other) => value == other.value;

        /// <inheritdoc />
        public override bool Equals(object obj) => obj is DiaryVersion other && Equals(other);

        /// <inheritdoc />
        public override int GetHashCode() => value.GetHashCode();

        /// <summary>
        /// Compares two diary versions to check if their value is equal
        /// </summary>
        public static bool operator ==(DiaryVersion left, DiaryVersion right) => left.Equals(right);


        /// <summary>
        /// Compares two diary versions to check if their value is NOT equal
        /// </summary>
        public static bool operator !=(DiaryVersion left, DiaryVersion right) => !left.Equals(right);
    }
}
