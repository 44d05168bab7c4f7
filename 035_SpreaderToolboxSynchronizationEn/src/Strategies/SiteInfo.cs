using System;

namespace SpreaderToolbox.Synchronization.Entities.Strategies {
    /// <summary>
    /// Describes a location that can be synchronized.
    /// </summary>
    public readonly struct SiteInfo : IEquatable<SiteInfo> {
        /// <summary>
        /// The site being described.
        /// </summary>
        public EntitySite Site { get; }

        /// <summary>
        /// The display name of the site.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The data capabilities of the site.
        /// </summary>
        public DataCapabilities Capabilities { get; }

        /// <summary>
        /// Creates a new site description.
        /// </summary>
        /// <param name="site">The site being described.</param>
        /// <param name="name">The display name of the site.</param>
        /// <param name="capabilities">The data capabilities of the site.</param>
        public SiteInfo(EntitySite site, string name, DataCapabilities capabilities) {
            // Site and Capabilities are stored without range checks; any enum value, defined or
            // not, is accepted and takes part in equality and hashing.
            Site = site;
            // A null name throws ArgumentNullException, so only default(SiteInfo), which skips
            // this constructor, can hold a null Name. Names are compared ordinally and
            // case-sensitively, so differently cased names make unequal values.
            Name = name ?? throw new ArgumentNullException(nameof(name));
            Capabilities = capabilities;
        }

        /// <inheritdoc/>
        public override string ToString() => $"{Name} ({Capabilities})";

        /// <inheritdoc/>
        public bool Equals(SiteInfo other) =>
            Site == other.Site && Name == other.Name && Capabilities == other.Capabilities;

        /// <inheritdoc/>
        public override bool Equals(object obj) => obj is SiteInfo other && Equals(other);

        /// <inheritdoc/>
        public override int GetHashCode() => HashCode.Combine((int)Site, Name, (int)Capabilities);

        /// <summary>
        /// Compares two site descriptions for equality.
        /// </summary>
        public static bool operator ==(SiteInfo left, SiteInfo right) => left.Equals(right);

        /// <summary>
        /// Compares two site descriptions for inequality.
        /// </summary>
        public static bool operator !=(SiteInfo left, SiteInfo right) => !left.Equals(right);
    }
}
