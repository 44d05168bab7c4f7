using System;

namespace Zenvabex.API.Uds.DID
{
    /// <summary>
    /// Seed and key trails
    /// </summary>
    public class DidF1B2 : IDiagnosticIdentifier
    {
        /// <summary>
        /// The seed and key trails diagnostic data identifier (DID).
        /// </summary>
        public const UInt16 DATA_IDENTIFIER = 0xF1B2;
        /// <summary>
        /// The unique identity of the diagnostic identifier.
        /// </summary>
        private const string UID = "Seed_and_key_trails";

        /// <summary>
        /// The DID.
        /// </summary>
        public UInt16 DID { get { return DATA_IDENTIFIER; } }

        /// <summary>
        /// The seed and key trails.
        /// </summary>
        public byte SeedAndKeyTrails { get; set; }

        /// <summary>
        /// The unique identity of the diagnostic identifier.
        /// </summary>
        public string Uid { get { return UID; } set { } }
    }
}
