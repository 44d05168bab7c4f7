/*
 * Parses the DID F186 response, which must be exactly one byte. That byte is stored raw as
 * ActiveSessionRawValue. Null input throws ArgumentNullException, and any other length throws
 * ZenvabexParseException naming DidF186. Encoding is not supported.
 */
using Zenvabex.API.Uds.DID;
using Zenvabex.Exceptions;
using Zenvabex.Properties;
using System;

namespace Zenvabex.Uds.RequestInterface.Parser.RequestResponseParser.DID
{
    public class DidF186Parser : IProtocolDefinedDidParser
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
                // With length 1, data.Length - 1 is 0, so the only byte is taken.
                return new DidF186() { ActiveSessionRawValue = data[data.Length - 1] };
            }
            else
            {
                throw new ZenvabexParseException(string.Format(Resource.ErrorParsingFails, nameof(DidF186)), nameof(Resource.ErrorParsingFails), new System.Collections.Generic.List<object>() { nameof(DidF186) });
            }
        }
    }
}
