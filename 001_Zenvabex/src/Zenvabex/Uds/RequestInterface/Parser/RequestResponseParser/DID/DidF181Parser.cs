/*
 * Decodes the response to DID F181 into a list of software module records. The first byte gives
 * the module count, and each module is read in sequence from a moving position. Every read is
 * bounds-checked by EnsureAvailable, so truncated input raises the parse exception. Encoding back
 * to bytes is not supported.
 */
using System;
using Zenvabex.API.Uds.DID;
using Zenvabex.Exceptions;
using Zenvabex.Properties;
using Zenvabex.Util;
using System.Collections.Generic;
using System.Text;

namespace Zenvabex.Uds.RequestInterface.Parser.RequestResponseParser.DID
{
    public class DidF181Parser : IProtocolDefinedDidParser
    {
        private const int SW_VERSION_MAX_LENGTH = 34;
        private const int SW_BUILD_MAX_LENGTH = 4;
        private const int DATE_LENGTH = 3;
        private const int TIME_LENGTH = 2;

        /// <summary>
        /// Throws NotSupportedException for a DidF181 and ArgumentException for any other type.
        /// </summary>
        public byte[] GetData(IDiagnosticIdentifier dataObject)
        {
            if (dataObject is DidF181)
            {
                throw new NotSupportedException();
            }
            else
            {
                throw new ArgumentException("Data has not the type DidF181");
            }
        }

        public IDiagnosticIdentifier Parse(byte[] data)
        {
            DidF181 retValue = new DidF181();
            // Input shorter than 22 bytes is not parsed and yields an empty DidF181 rather than an
            // error.
            if (data.Length >= 22)
            {
                int pos = 0;
                byte numberOfsoftModules = data[pos];
                pos++;
                // A count of 0 leaves Modules empty. Each module reads a 2-byte part id, a version
                // string, a build, 3 date bytes and 2 time bytes.
                for (byte modCnt = 1; modCnt <= numberOfsoftModules; modCnt++)
                {
                    SoftwareModule module = new SoftwareModule();
                    retValue.Modules.Add(module);
                    EnsureAvailable(data, pos, 2);
                    // The id is read with BitConverter and then passed through Utils.SwapBytes.
                    module.MemoryPartId = Utils.SwapBytes(BitConverter.ToUInt16(data, pos));
                    pos += 2; //sizeof SW-Part Id
                    List<byte> swVersion = new List<byte>(SW_VERSION_MAX_LENGTH);
                    bool abort = false;
                    // This reads up to 34 bytes and stops after a zero byte, which is consumed.
                    // For example, 'A','1',0 gives "A1" and advances pos by 3, while 34 non-zero
                    // bytes consume no terminator.
                    for (byte swVerCnt = 0; swVerCnt < SW_VERSION_MAX_LENGTH && (abort == false); swVerCnt++)
                    {
                        EnsureAvailable(data, pos, 1);
                        if (data[pos] == 0)
                        {
                            abort = true;
                        }
                        else
                        {
                            swVersion.Add(data[pos]);
                        }
                        pos++;
                    }
                    module.SwVersion = Encoding.ASCII.GetString(swVersion.ToArray());
                    string swVersionBuildString = "0x";
                    abort = false;
                    // Up to 4 non-zero bytes become hex pairs. For example, 0x12,0xAB,0x00 gives
                    // "0x12AB", and an immediate zero gives just "0x".
                    for (byte loopCnt = 0; loopCnt < SW_BUILD_MAX_LENGTH && (abort == false); loopCnt++)
                    {
                        EnsureAvailable(data, pos, 1);
                        if (data[pos] == 0)
                        {
                            abort = true;
                        }
                        else
                        {
                            swVersionBuildString += data[pos].ToString("X2");
                        }
                        pos++;
                    }
                    module.SwVersionBuild = swVersionBuildString;

                    byte[] date = new byte[DATE_LENGTH];
                    EnsureAvailable(data, pos, DATE_LENGTH);
                    // Date and time bytes are stored raw, without decoding.
                    Buffer.BlockCopy(data, pos, date, 0, date.Length);
                    module.Date.AddRange(date);
                    pos += DATE_LENGTH;
                    byte[] time = new byte[TIME_LENGTH];
                    EnsureAvailable(data, pos, TIME_LENGTH);
                    Buffer.BlockCopy(data, pos, time, 0, time.Length);
                    module.Time.AddRange(time);
                    pos += TIME_LENGTH;
                }
            }
            return retValue;
        }

        private static void EnsureAvailable(byte[] data, int pos, int count)
        {
            // The check is written as pos > Length - count so that pos + count cannot overflow.
            if (pos < 0 || count < 0 || pos > data.Length - count)
            {
                throw new ZenvabexParseException(string.Format(Resource.ErrorParsingFails, nameof(DidF181)), nameof(Resource.ErrorParsingFails), new List<object>() { nameof(DidF181) });
            }
        }
    }
}
