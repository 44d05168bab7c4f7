/*
 * Parses the DID F1B1 response, which must be exactly two bytes, into SeedAndKeyTimeoutPeriod.
 * Null input throws ArgumentNullException, and any other length throws ZenvabexParseException
 * naming DidF1B1. Encoding is not supported.
 */
using Zenvabex.API.Uds.DID;
using Zenvabex.Exceptions;
using Zenvabex.Properties;
using Zenvabex.Util;
using System;
using System.Collections.Generic;

namespace Zenvabex.Uds.RequestInterface.Parser.RequestResponseParser.DID
{
    public class DidF1B1Parser : IProtocolDefinedDidParser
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
            if (data.Length == 2)
            {
                DidF1B1 did = new DidF1B1();
                // BitConverter uses host byte order, so {0x01, 0xF4} reads as 0xF401 on a
                // little-endian host. Utils.SwapBytes is applied before storing.
                UInt16 rawValue = BitConverter.ToUInt16(data, 0);
                did.SeedAndKeyTimeoutPeriod = Utils.SwapBytes(rawValue);
                return did;
            }
            else
            {
                throw new ZenvabexParseException(string.Format(Resource.ErrorParsingFails, nameof(DidF1B1)), nameof(Resource.ErrorParsingFails), new List<object> { nameof(DidF1B1) });
            }
        }
    }
}
