/*
 * Converts a DidF15A fingerprint to and from a fixed byte layout. The layout is three BCD date
 * bytes, a six-byte tester serial number and eight name bytes, plus one state byte on parse. Parse
 * walks the buffer with a running offset i.
 */
using Zenvabex.API.Uds.DID;
using Zenvabex.Util;
using System;
using System.Collections.Generic;

namespace Zenvabex.Uds.RequestInterface.Parser.RequestResponseParser.DID
{
    public class DidF15AParser : IProtocolDefinedDidParser
    {
        public byte[] GetData(IDiagnosticIdentifier dataObject)
        {
            if (dataObject is DidF15A fingerPrint)
            {
                var values = new List<byte>();
                // Only element 1 of each BCD conversion is kept, giving one byte each for year,
                // month and day.
                values.AddRange(new byte[] {Utils.IntToBcd(fingerPrint.ProgrammingDate.Year)[1],
                        Utils.IntToBcd(fingerPrint.ProgrammingDate.Month)[1],
                        Utils.IntToBcd(fingerPrint.ProgrammingDate.Day)[1],});
                values.AddRange(new List<byte>(BitConverter.GetBytes(Utils.SwapBytes(fingerPrint.TesterSerialNumber) >> 16)).GetRange(0, 6));
                return values.ToArray();
            }

            throw new ArgumentException("Data has not the type " + nameof(DidF15A));
        }


        public IDiagnosticIdentifier Parse(byte[] data)
        {
            var obj = new DidF15A();

            int i = 0;

            //Programming date
            byte[] date = new byte[3];

            Buffer.BlockCopy(data, i, date, 0, date.Length);

            obj.ProgrammingDate = date.BcdToDateTime();
            i += date.Length;

            //Tester serial number
            byte[] sn = new byte[8];

            // The six serial bytes land in the upper slots of an eight-byte buffer. Reversing it
            // puts them most significant first above zero high bytes, so on a little-endian host
            // 00 00 00 00 01 02 reads as 258.
            Buffer.BlockCopy(data, i, sn, 2, 6);

            Array.Reverse(sn);

            obj.TesterSerialNumber = BitConverter.ToUInt64(sn, 0);
            i += 6;

            //Tester name of the fingerprint
            byte[] name = new byte[8];

            // Parsing needs 18 bytes in all; a shorter buffer makes BlockCopy or the final index
            // read throw.
            Buffer.BlockCopy(data, i, name, 0, name.Length);
            obj.TesterName.AddRange(name);
            i += name.Length;

            //Fingerprint state
            obj.FingerprintState = data[i];

            return obj;
        }
    }
}
