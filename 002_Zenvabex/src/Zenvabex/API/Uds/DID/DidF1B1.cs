using System;

namespace Zenvabex.API.Uds.DID
{
    /// <summary>
    /// Seed and Key Timeout Period
    /// </summary>
    public class DidF1B1 : IDiagnosticIdentifier
    {
        /// <summary>
        /// The seed and key timeout period diagnostic data identifier (DID).
        /// </summary>
        public const UInt16 DATA_IDENTIFIER = 0xF1B1;
        /// <summary>
        /// The unique identity of the diagnostic identifier.
        /// </summary>
        private const string UID = "Seed_and_key_Timeout_Period";

        /// <summary>
        /// The DID.
        /// </summary>
        public UInt16 DID { get { return DATA_IDENTIFIER; } }

        /// <summary>
        /// The seed and key timeout period.
        /// </summary>
        public UInt16 SeedAndKeyTimeoutPeriod { get; set; }

        /// <summary>
        /// The unique identity of the diagnostic identifier.
        /// </summary>
        public string Uid { get { return UID; } set { } }
    }
}
