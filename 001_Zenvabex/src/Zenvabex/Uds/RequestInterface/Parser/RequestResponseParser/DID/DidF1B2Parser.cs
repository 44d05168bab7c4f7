/*
 * Parses the DID F1B2 response, which must be exactly one byte. That byte is stored raw as
 * SeedAndKeyTrails. Null input throws ArgumentNullException, and any other length, including
 * empty, throws ZenvabexParseException naming DidF1B2. Encoding is not supported.
 */
using Zenvabex.API.Uds.DID;
using Zenvabex.Exceptions;
using Zenvabex.Properties;
using System;

namespace Zenvabex.Uds.RequestInterface.Parser.RequestResponseParser.DID
{
    public class DidF1B2Parser : IProtocolDefinedDidParser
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
                return new DidF1B2() { SeedAndKeyTrails = data[0] };
            }
            else
            {
                throw new ZenvabexParseException( string.Format(Resource.ErrorParsingFails, nameof(DidF1B2)), nameof(Resource.ErrorParsingFails), new System.Collections.Generic.List<object>() { nameof(DidF1B2)});
            }
        }
    }
}
