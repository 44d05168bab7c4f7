/*
 * Turns a diagnostic identifier object into raw bytes, and parses bytes back using the DID number.
 */
using Zenvabex.API.Uds.DID;

namespace Zenvabex.Uds.RequestInterface.Parser.RequestResponseParser.DID
{
    public interface IManufacturerDataIdentifierParser
    {
        byte[] GetData(IDiagnosticIdentifier dataObject);

        IDiagnosticIdentifier Parse(byte[] data, ushort did);
    }
}
