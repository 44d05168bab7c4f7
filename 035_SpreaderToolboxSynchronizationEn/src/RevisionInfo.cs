/*
 * Records an entity's version at three sites, left, local and right, keyed by the entity's CLR
 * type and its id. VersionAt picks one of the three versions by EntitySite. Equality and hashing
 * use all five fields, so two infos match only if they agree on type, id and every version. The
 * versions themselves are not checked, so any of them may be UNKNOWN or MISSING.
 */
using SpreaderToolbox.Synchronization.Entities.Strategies;

using System;

namespace SpreaderToolbox.Synchronization.Entities
{
    public readonly struct RevisionInfo: IEquatable<RevisionInfo>
    {
        public Type Type { get; }

        public EntityId Id { get; }

        public EntityVersion LeftVersion { get; }
        public EntityVersion LocalVersion { get; }
        public EntityVersion RightVersion { get; }


        public RevisionInfo(Type type, EntityId id, EntityVersion leftVersion, EntityVersion localVersion, EntityVersion rightVersion)
        {
            // Only a null-valued id is rejected. An empty-string id differs from None under
            // ordinal equality and is accepted.
            if (id == EntityId.None)
                throw new ArgumentException($"Can't create a revision info for entity id {EntityId.None}", nameof(id));


            // Type is checked after the id, so with both invalid the id error is the one thrown.
            Type = type ?? throw new ArgumentNullException(nameof(type), $"Can't create a revision info for null type");
            Id = id;

            LeftVersion = leftVersion;
            LocalVersion = localVersion;
            RightVersion = rightVersion;
        }

        /// <summary>
        /// Any EntitySite value outside the three handled cases throws ArgumentOutOfRangeException
        /// instead of returning a default version.
        /// </summary>
        public EntityVersion VersionAt(EntitySite site)
        {
            return site switch
            {
                EntitySite.LEFT => LeftVersion,
                EntitySite.LOCAL => LocalVersion,
                EntitySite.RIGHT => RightVersion,
                _ => throw new ArgumentOutOfRangeException(nameof(site), site, $"Unknown {nameof(EntitySite)} value {site} given")
            };
        }




        public override string ToString() => ToString(RevisionInfoFormat.FULL);
        public string ToString(RevisionInfoFormat format)
        {
            // COMPACT leaves out the type and id. Example: left new EntityVersion(3), local
            // MISSING and right UNKNOWN give "3, MISSING, UNKNOWN".
            return format switch
            {
                RevisionInfoFormat.FULL => $"Revision for {Type.Name} {Id}: left {LeftVersion}, local {LocalVersion}, right {RightVersion}",
                RevisionInfoFormat.COMPACT => $"{LeftVersion}, {LocalVersion}, {RightVersion}",
                _ => throw new ArgumentOutOfRangeException(nameof(format), format, null)
            };
        }


        public bool Equals(RevisionInfo other)
        {
            // Versions compare by state and value, so a MISSING version never equals an UNKNOWN
            // one, even though both hold value 0.
            return Type == other.Type && Id == other.Id && LeftVersion == other.LeftVersion && LocalVersion == other.LocalVersion && RightVersion == other.RightVersion;
        }
        public override bool Equals(object? obj)
        {
            return obj is RevisionInfo info && Equals(info);
        }
        public override int GetHashCode()
        {
            return HashCode.Combine(Type, Id, LeftVersion, LocalVersion, RightVersion);
        }

        public static bool operator ==(RevisionInfo left, RevisionInfo right)
        {
            return left.Equals(right);
        }
        public static bool operator !=(RevisionInfo left, RevisionInfo right)
        {
            return !left.Equals(right);
        }
    }
}
