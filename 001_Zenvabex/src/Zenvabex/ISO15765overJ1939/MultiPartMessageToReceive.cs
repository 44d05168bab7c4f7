/*
 * Reassembles one incoming segmented ISO-TP message for a single address information key.
 * FirstFrameReceived must be called first: it decodes the total length, works out how many
 * consecutive frames follow, stores the first 6 payload bytes and returns the clear-to-send reply.
 * ConsecutiveFrameReceived then checks each 4-bit sequence number, appends the payload and returns
 * a fresh clear-to-send at each block boundary. The inherited timeout timer is stopped and
 * restarted around every frame.
 */
using System.Linq;
using Zenvabex.API.ISO15765overJ1939;
using Zenvabex.API.J1939;
using Zenvabex.Exceptions.Uds.Transport;
using Zenvabex.Properties;
using Zenvabex.Util;

namespace Zenvabex.ISO15765overJ1939
{
    public class MultiPartMessageToReceive : MultiPartMessageBase, IMultiPartMessageToReceive
    {
        public MultiPartMessageToReceive(J1939AddressInformation addressInformation,
            IJ1939NetworkManager j1939NetworkManager, IIsoTpConfiguration isoTpConfiguration) : base(
            addressInformation, isoTpConfiguration, j1939NetworkManager)
        {
            transportCounter = 0;
            blockMessageCounter = 0;
        }

        public ushort Length { get; private set; }

        public J1939Message ConsecutiveFrameReceived(J1939Message e, out ConsecutiveResult result)
        {
            StopTimeoutTimer();
            var framecounter = (byte)(e.Data[0] & 0x0F);
            // Sequence numbers wrap at 4 bits. transportCounter starts at 0, so the first
            // consecutive frame must carry 1, and after 15 the expected value is 0. A mismatch
            // throws and leaves the timer stopped.
            if (((transportCounter + 1) & 0x0F) == framecounter)
            {
                transportCounter++;
                blockMessageCounter++;
                // Every frame before the last carries a full 7 bytes.
                if (transportCounter != transportPackets)
                {
                    Data.AddRange(e.Data.ToList().GetRange(1, 7));
                    StartTimeoutTimer();
                    result = ConsecutiveResult.DataAdded;
                    // With FcBlockSize 0 no further flow control is sent; otherwise a CTS is
                    // returned for the caller to send after every FcBlockSize frames.
                    if (IsoTpConfiguration.FcBlockSize > 0 && blockMessageCounter == IsoTpConfiguration.FcBlockSize)
                    {
                        blockMessageCounter = 0;
                        return CreateClearToSendMsg();
                    }

                    return null;
                }

                // The last frame may be partly padding, so only the remaining bytes are taken; for
                // Length 20 the first frame gives 6 bytes, frame 1 adds 7, and frame 2 takes 20 -
                // 13 = 7.
                int lastPackSize = Length - Data.Count;
                Data.AddRange(e.Data.ToList().GetRange(1, lastPackSize));
                result = ConsecutiveResult.DataComplete;
                return null;
            }
            throw new ZenvabexUdsTransportException(string.Format(Resource.ErrorUdsTransportWrongSequenceNumberWithExpNr,
                ((transportCounter + 1) & 0x0F), framecounter), "ErrorUdsTransportWrongSequenceNumberWithExpNr",
                new System.Collections.Generic.List<object> {((transportCounter + 1) & 0x0F), framecounter});
        }

        public J1939Message FirstFrameReceived(J1939Message msg)
        {
            Prio = msg.Prio;
            Pgn = msg.Pgn;
            // The length is 12 bits, with the low nibble of byte 0 as the high part and byte 1 as
            // the low part; 0x10 0x64 gives 100.
            Length = (ushort)(((msg.Data[0] & 0x0F) << 8) + msg.Data[1]);
            int lenghtWithoutFF = Length - 6;
            // The packet count is the bytes left after the first frame's 6, rounded up to whole
            // 7-byte frames: for 100, 94 / 7 = 13 remainder 3, so 14.
            transportPackets = lenghtWithoutFF / 7;
            if ((lenghtWithoutFF % 7) != 0)
            {
                transportPackets++;
            }

            Data.AddRange(msg.Data.ToList().GetRange(2, 6));
            J1939Message controlMessage = CreateClearToSendMsg();
            StartTimeoutTimer();
            return controlMessage;
        }

        private int blockMessageCounter;
        private ushort transportCounter;
        private int transportPackets;

        /// <summary>
        /// Builds a flow control reply with 0x30 (CTS), addressed back to the transfer's source on
        /// PGN 0xDA00. It advertises the configured block size and STmin, and the remaining bytes
        /// are zero padding.
        /// </summary>
        private J1939Message CreateClearToSendMsg()
        {
            return new J1939Message
            {
                Src = J1939NetworkManager.ClientInfo.Address,
                Dest = MessageAddressInformation.Src,
                Prio = IsoTpConfiguration.Prio,
                Pgn = 0xDA00,
                IsDataPadded = true,
                Data = new byte[]
                {
                    0x30,
                    IsoTpConfiguration.FcBlockSize,
                    IsoTpConfiguration.STmin,
                    0,
                    0,
                    0,
                    0,
                    0
                }
            };
        }
    }
}
