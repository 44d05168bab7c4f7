/*
 * Converts a diagnostic identifier object to bytes and back, like the other DID parsers, but Parse
 * takes no DID number.
 */
using Zenvabex.API.Uds.DID;

namespace Zenvabex.Uds.RequestInterface.Parser.RequestResponseParser.DID
{
    public interface IProtocolDefinedDidParser
    {
        byte[] GetData(IDiagnosticIdentifier dataObject);

        IDiagnosticIdentifier Parse(byte[] data);
    }
}
