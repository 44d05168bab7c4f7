/*
 * Decodes an ASCII record of asterisk-separated fields into a DidF100, removing NUL characters and
 * outer spaces from each field.
 */
using Zenvabex.API.Uds.DID;
using Zenvabex.Exceptions;
using Zenvabex.Properties;
using System;
using System.Collections.Generic;
using System.Text;

namespace Zenvabex.Uds.RequestInterface.Parser.RequestResponseParser.DID
{
    /// <summary>
    /// This parser parses the data specified by DID = 0xF100.
    /// Alias: ASCIISoftwareIdentificationData
    /// </summary>
    public class DidF100Parser : IProtocolDefinedDidParser
    {
        public byte[] GetData(IDiagnosticIdentifier dataObject)
        {
            if (dataObject is DidF100)
            {
                throw new NotImplementedException();
            }

            throw new ArgumentException("Data has not the type " + nameof(DidF100));
        }

        public IDiagnosticIdentifier Parse(byte[] data)
        {
            var obj = new DidF100();
            // The payload must split into exactly six fields, which means five '*' separators. For
            // example "PN*SN*LOC*TYPE*MFR*" yields six fields, and the empty last one is not
            // stored.
            var stringList = Encoding.ASCII.GetString(data).Split('*');

            if (stringList.Length == 6)
            {
                // NULs are removed anywhere in the field before spaces are trimmed, so "12"
                // followed by two NULs and padded with spaces becomes "12".
                obj.EcuPartNumber = stringList[0].Replace("\0", string.Empty).Trim(' ');
                obj.EcuSerialNumber = stringList[1].Replace("\0", string.Empty).Trim(' ');
                obj.EcuLocation = stringList[2].Replace("\0", string.Empty).Trim(' ');
                obj.EcuType = stringList[3].Replace("\0", string.Empty).Trim(' ');
                obj.EcuManufacturerName = stringList[4].Replace("\0", string.Empty).Trim(' ');
            }
            else
            {
                // Any other field count, including text with no separator, fails parsing.
                throw new ZenvabexParseException(string.Format(Resource.ErrorParsingFails, nameof(DidF100)), nameof(Resource.ErrorParsingFails), new List<object> { nameof(DidF100) });
            }

            return obj;
        }
    }
}
