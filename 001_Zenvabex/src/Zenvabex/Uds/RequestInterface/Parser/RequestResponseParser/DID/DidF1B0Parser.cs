/*
 * Parses the DID F1B0 response, which must be exactly one byte. That byte is handed to the DidF1B0
 * constructor. Null input throws ArgumentNullException, and any other length throws
 * ZenvabexParseException naming DidF1B0. Encoding is not supported.
 */
using Zenvabex.API.Uds.DID;
using Zenvabex.Exceptions;
using Zenvabex.Properties;
using System;

namespace Zenvabex.Uds.RequestInterface.Parser.RequestResponseParser.DID
{
    public class DidF1B0Parser : IProtocolDefinedDidParser
    {
        public byte[] GetData(IDiagnosticIdentifier dataObject)
        {
            throw new NotSupportedException();
        }

        public IDiagnosticIdentifier Parse(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }
            if (data.Length == 1)
            {
                return new DidF1B0(data[data.Length - 1]);
            }
            else
            {
                throw new ZenvabexParseException(string.Format(Resource.ErrorParsingFails, nameof(DidF1B0)), nameof(Resource.ErrorParsingFails), new System.Collections.Generic.List<object>() { nameof(DidF1B0) });
            }
        }
    }
}
