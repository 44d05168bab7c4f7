/*
 * Immutable token value with an optional expiry and an internal invalidation flag, serialisable
 * with Newtonsoft.Json and compared by value. Validity is computed on demand from the flag and the
 * current clock. Equality, hashing and the == operators all use the same three fields, so tokens
 * loaded from JSON compare equal to the originals.
 */
using System;
using Newtonsoft.Json;

namespace Selviria.IoM.AppFramework.Authentication.Models
{
    public class Token : IEquatable<Token>
    {
        public Token(string value, DateTimeOffset? validUntil)
        {
            Value = value;
            ValidUntil = validUntil;
        }

        /// <summary>
        /// Lets JSON deserialisation restore the invalidated flag, so an invalidated token stays
        /// invalidated after a round trip.
        /// </summary>
        [JsonConstructor]
        internal Token(string value, DateTimeOffset? validUntil, bool invalidated)
        {
            Value = value;
            ValidUntil = validUntil;
            Invalidated = invalidated;
        }

        public string Value { get; }

        public DateTimeOffset? ValidUntil { get; }

        /// <summary>
        /// Ignored by JSON because it depends on the time of reading; an invalidated token is never
        /// valid, whatever its expiry.
        /// </summary>
        [JsonIgnore] public bool Valid => !Invalidated && ValidAt(DateTimeOffset.Now);

        [JsonProperty("invalidated")]
        internal bool Invalidated { get; set; }

        internal void Invalidate() => Invalidated = true;

        /// <summary>
        /// Lifted nullable comparison: when ValidUntil is null the result is false; otherwise the
        /// token is valid strictly before its expiry instant.
        /// </summary>
        public bool ValidAt(DateTimeOffset dateTime)
        {
            return dateTime < ValidUntil;
        }

        public override string ToString()
        {
            // The invalidated marker wins over the expiry text.
            if (Invalidated)
            {
                return $"{Value} (invalidated)";
            }

            if (ValidUntil != null)
            {
                return $"{Value} (valid until {ValidUntil.Value})";
            }

            return Value;
        }

        public static implicit operator string(Token token) => token.Value;

        /// <summary>
        /// A non-Token argument, including a string with the same value, yields false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            return obj is Token token && Equals(token);
        }

        /// <summary>
        /// The static object.Equals checks reference identity and nulls before calling the virtual
        /// Equals, so two nulls are equal and there is no recursion.
        /// </summary>
        public static bool operator ==(Token left, Token right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(Token left, Token right)
        {
            return !Equals(left, right);
        }

        public bool Equals(Token other)
        {
            // This == resolves to the operator above; with other null it returns true without
            // calling back into this method.
            if (other == null)
            {
                return false;
            }

            return Value == other.Value &&
                   ValidUntil == other.ValidUntil &&
                   Invalidated == other.Invalidated;
        }

        /// <summary>
        /// Uses the same three fields as Equals, so equal tokens hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(Value, ValidUntil, Invalidated);
        }
    }
}
