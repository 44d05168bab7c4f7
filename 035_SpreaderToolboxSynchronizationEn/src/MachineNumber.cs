/*
 * Validates and normalizes a machine number: three letters or digits followed by seven digits,
 * matched without regard to case. The stored value and the PartNumber (the first three characters)
 * are upper-cased. As a result, inputs differing only in case compare equal. Invalid input makes
 * the constructor and the implicit conversion from string throw an ArgumentException, while
 * IsValid only reports the result.
 */
using System;
using System.Text.RegularExpressions;

namespace SpreaderToolbox.Synchronization.Entities
{
    public readonly struct MachineNumber: IEquatable<MachineNumber>
    {
        private readonly string value;
        public string PartNumber { get; }

        public MachineNumber(string? value)
        {
            if (value == null)
                throw new ArgumentException($"The given input {value} is not a valid machine number");

            // Matching happens before upper-casing, which IgnoreCase makes harmless. Example:
            // "ab10000001" matches with part "ab1" and becomes "AB10000001" with PartNumber "AB1".
            var match = FORMAT.Match(value);
            if (!match.Success)
                throw new ArgumentException($"The given input {value} is not a valid machine number");

            value = value.ToUpperInvariant();

            this.value = value;
            PartNumber = match.Groups["part"].Value.ToUpperInvariant();
        }

        public static bool IsValid(string? machineNumber)
        {
            // Returns false instead of throwing for null or whitespace. Other input goes through
            // the same pattern the constructor uses.
            if (string.IsNullOrWhiteSpace(machineNumber))
                return false;

            return FORMAT.Match(machineNumber).Success;
        }


        public override string ToString() => value;

        public static implicit operator string(MachineNumber number) => number.value;

        public static implicit operator MachineNumber(string id) => new MachineNumber(id);

        public bool Equals(MachineNumber other) => value == other.value;

        public override bool Equals(object? obj) => obj is MachineNumber number && Equals(number);

        public override int GetHashCode() => value.GetHashCode(StringComparison.Ordinal);

        public static bool operator ==(MachineNumber left, MachineNumber right) => left.Equals(right);
        public static bool operator !=(MachineNumber left, MachineNumber right) => !left.Equals(right);



        /// <summary>
        /// \z requires the true end of input, so a trailing newline is rejected. A match running
        /// past one second throws RegexMatchTimeoutException.
        /// </summary>
        private static readonly Regex FORMAT =
            new(@"^(?<part>[A-Z\d]{3})\d{7}\z", RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase, TimeSpan.FromSeconds(1));


    }
}
