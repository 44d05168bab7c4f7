using System;

namespace Zenvabex.API.Uds.DID
{
    /// <summary>
    /// Basic interface for diagnostic identifiers.
    /// </summary>
    public interface IDiagnosticIdentifier
    {
        /// <summary>
        /// The DID.
        /// </summary>
        UInt16 DID { get; }

        /// <summary>
        /// A string value that can be used to register the DID object.
        /// </summary>
        string Uid { get; set; }
    }
}
