/*
 * Result of a data read. It keeps the decoded record as an IDiagnosticIdentifier and offers a cast
 * to a concrete record type.
 */
using Zenvabex.API.Uds.DID;
using Zenvabex.ISO15765overJ1939;

namespace Zenvabex.API.Uds.RequestInterface.Responses
{
    public class ReadDataByIdentifierResponse : ResponseBase
    {
        public ReadDataByIdentifierResponse(byte srcAddress, byte destAddress, UDS_PGN pgn, IDiagnosticIdentifier diagnosticData) : base(srcAddress, destAddress, pgn)
        {
            if (diagnosticData == null)
            {
                throw new System.ArgumentNullException("diagnosticData");
            }

            DiagnosticData = diagnosticData;

            Service = UDS_SERVICE_ID.READ_DATA_BY_IDENTIFIER_RESPONSE;
        }

        /// <summary>
        /// The property is get-only, so it can be set only in the constructor, where null is
        /// refused.
        /// </summary>
        public IDiagnosticIdentifier DiagnosticData { get; }

        public override UDS_SERVICE_ID Service { get; protected set; }

        public T GetTypedDiagnosticData<T>() where T : IDiagnosticIdentifier
        {
            // This is a plain cast. Asking for DidF100 when the stored object is a
            // ConfigurationParameter throws InvalidCastException.
            return (T)DiagnosticData;
        }
    }
}
