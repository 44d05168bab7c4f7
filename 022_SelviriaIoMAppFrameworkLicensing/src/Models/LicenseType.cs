/*
 * Readonly struct wrapping a license type name that converts implicitly to and from string and
 * compares by ordinal, case-sensitive name equality.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Selviria.IoM.AppFramework.Licensing.Models
{
    [ExcludeFromCodeCoverage]
    public readonly struct LicenseType : IEquatable<LicenseType>
    {
        public LicenseType(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public static bool operator ==(LicenseType left, LicenseType right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(LicenseType left, LicenseType right)
        {
            return !left.Equals(right);
        }

        public static implicit operator string(LicenseType type)
        {
            return type.Name;
        }

        /// <summary>
        /// A null string yields an instance with a null Name, the same as default(LicenseType).
        /// </summary>
        public static implicit operator LicenseType(string name)
        {
            return new LicenseType(name);
        }

        public override string ToString()
        {
            return Name;
        }

        public bool Equals(LicenseType other)
        {
            return Name == other.Name;
        }

        public override bool Equals(object obj)
        {
            return obj is LicenseType other && Equals(other);
        }

        public override int GetHashCode()
        {
            // The ordinal hash matches the ordinal == in Equals; a null Name hashes to 0, so
            // default instances agree.
            return Name?.GetHashCode(StringComparison.Ordinal) ?? 0;
        }
    }
}
