/*
 * Wraps one received reply: the response address information, the payload bytes and a negative
 * response code byte.
 */
using System.Collections.Generic;

namespace Zenvabex.API.Uds.Transport
{
    public class UdsRequestResponse
    {
        public UdsRequestResponse(Zenvabex.Uds.Transport.UdsResponseAddressInformation udsResponseAddressInformation, byte[] receivedData, byte nrc)
        {
            UdsResponseAddressInformation = udsResponseAddressInformation;
            // The first byte is dropped. For example, [0x62, 0xF1, 0x00] becomes [0xF1, 0x00]. An
            // empty array leaves ReceivedData null, and a null array throws
            // NullReferenceException.
            if (receivedData.Length > 0)
            {
                ReceivedData = new List<byte>(receivedData).GetRange(1, receivedData.Length - 1);
            }

            Nrc = nrc;
        }

        public Zenvabex.Uds.Transport.UdsResponseAddressInformation UdsResponseAddressInformation { get; private set; }
        public List<byte> ReceivedData { get; private set; }
        public byte Nrc { get; private set; }
    }
}
