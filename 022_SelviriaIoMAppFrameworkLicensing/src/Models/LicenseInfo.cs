/*
 * Immutable value record for one license: id, type, state and optional expiry, compared by value
 * across all four fields. ValidAt judges it against a caller-supplied time, and ToString omits a
 * null id or a missing expiry.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace Selviria.IoM.AppFramework.Licensing.Models
{
    [ExcludeFromCodeCoverage]
    public sealed class LicenseInfo : IEquatable<LicenseInfo>
    {
        public LicenseInfo(string id, LicenseType type, LicenseState state, DateTimeOffset? expires)
        {
            Id = id;
            Type = type;
            State = state;
            Expires = expires;
        }

        public string Id { get; }
        public LicenseType Type { get; }
        public LicenseState State { get; }
        public DateTimeOffset? Expires { get; }

        public static bool operator ==(LicenseInfo left, LicenseInfo right)
        {
            // Static object.Equals returns true when both are null, false when only one is, and
            // otherwise defers to the overridden Equals.
            return Equals(left, right);
        }

        public static bool operator !=(LicenseInfo left, LicenseInfo right)
        {
            return !Equals(left, right);
        }

        public bool ValidAt(DateTimeOffset reference)
        {
            // The lifted comparison is false when Expires is null, so a license without an expiry
            // never counts as valid; an expiry equal to the reference also fails, because the
            // check is strictly greater.
            return State == LicenseState.ACTIVE && Expires > reference;
        }

        public override string ToString()
        {
            var builder = new StringBuilder()
                .Append(Type)
                .Append(": ")
                .Append(State);

            if (Id != null)
            {
                builder.Append(" with id ").Append(Id);
            }
            if (Expires.HasValue)
            {
                builder.Append(" (expires ").Append(Expires).Append(')');
            }

            return builder.ToString();
        }

        public bool Equals(LicenseInfo other)
        {
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            if (other is null)
            {
                return false;
            }
            // DateTimeOffset equality compares instants, so the same moment at different offsets
            // counts as equal.
            return Equals(Id, other.Id)
                && Equals(Type, other.Type)
                && State == other.State
                && Expires == other.Expires;
        }

        public override bool Equals(object obj)
        {
            return obj is LicenseInfo info && Equals(info);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Id, Type, State, Expires);
        }
    }
}
