/*
 * Wraps a nullable string as an entity identifier, where the default struct holds null and stands
 * for None. Equality and hashing both use ordinal string comparison, so they agree with each
 * other. Implicit conversions let plain strings and ids be used in place of each other.
 */
using System;

namespace SpreaderToolbox.Synchronization.Entities
{
    public readonly struct EntityId: IEquatable<EntityId>
    {
        /// <summary>
        /// Equal to any EntityId built from a null string.
        /// </summary>
        public static EntityId None => default;

        private readonly string? value;

        public EntityId(string? value)
        {
            this.value = value;
        }

        public override string ToString()
        {
            // Only the text form shows "None"; converting a None id to string gives null.
            return value ?? "None";
        }
        public static implicit operator string?(EntityId id)
        {
            return id.value;
        }
        public static implicit operator EntityId(string? id)
        {
            return new EntityId(id);
        }

        public bool Equals(EntityId other)
        {
            return value == other.value;
        }
        public override bool Equals(object? obj)
        {
            return obj is EntityId id && Equals(id);
        }
        public override int GetHashCode()
        {
            // Null hashes to 0; an empty string is a different id from None.
            return value?.GetHashCode(StringComparison.Ordinal) ?? 0;
        }

        public static bool operator ==(EntityId left, EntityId right)
        {
            return left.Equals(right);
        }
        public static bool operator !=(EntityId left, EntityId right)
        {
            return !left.Equals(right);
        }
    }
}
