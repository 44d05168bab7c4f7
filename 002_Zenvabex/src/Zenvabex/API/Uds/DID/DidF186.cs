using System;

namespace Zenvabex.API.Uds.DID
{
    /// <summary>
    /// Active Diagnostic Session
    /// </summary>
    public class DidF186 : IDiagnosticIdentifier
    {
        /// <summary>
        /// The active diagnostic session diagnostic data identifier (DID).
        /// </summary>
        public const UInt16 DATA_IDENTIFIER = 0xF186;
        /// <summary>
        /// The unique identity of the diagnostic identifier.
        /// </summary>
        private const string UID = "ActiveDiagnosticSession";

        /// <summary>
        /// The DID.
        /// </summary>
        public UInt16 DID { get { return DATA_IDENTIFIER; } }

        /// <summary>
        /// The unique identity of the diagnostic identifier.
        /// </summary>
        public string Uid { get { return UID; } set { } }

        /// <summary>
        /// The active session.
        /// </summary>
        public byte ActiveSessionRawValue { get; set; }
        /// <summary>
        /// The active session as UDS_SESSION.
        /// </summary>
        public UDS_SESSION ActiveSession { get { return (UDS_SESSION)ActiveSessionRawValue; } set { ActiveSessionRawValue = (byte)value; } }
    }
}
