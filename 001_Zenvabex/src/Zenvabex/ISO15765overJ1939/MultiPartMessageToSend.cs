/*
 * Drives one outgoing segmented ISO-TP message. StartSending keeps the whole payload, builds the
 * first frame from the length and the first 6 bytes, and starts the timeout. Each clear-to-send
 * passed to CtsReceived yields the next block of consecutive frames, and MessageBlockIsSend then
 * restarts the timeout or completes the transfer. The outcome is held in a TaskCompletionSource,
 * which WaitForCompleteAsync exposes and which is resolved by the last block, by SetSendStatus or
 * by the timeout hook.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Zenvabex.API.ISO15765overJ1939;
using Zenvabex.API.J1939;
using Zenvabex.Util;

namespace Zenvabex.ISO15765overJ1939
{
    public class MultiPartMessageToSend : MultiPartMessageBase, IMultiPartMessageToSend
    {
        public MultiPartMessageToSend(J1939AddressInformation addressInformation,
            IJ1939NetworkManager j1939NetworkManager, IIsoTpConfiguration isoTpConfiguration) : base(
            addressInformation, isoTpConfiguration, j1939NetworkManager)
        {
            waitForComplete = new TaskCompletionSource<SendStatus>();
            // Consecutive frames are numbered from 1.
            sequenceNumber = 0x01;
        }

        public MessageBlockToSend CtsReceived(J1939Message e)
        {
            StopTimeoutTimer();
            GetStMinBlockSize(e, out byte blocksize, out byte stMin);

            return CreateMessageBlock(stMin, blocksize);
        }

        public void MessageBlockIsSend(MessageBlockToSend messageBlock)
        {
            // A block that is not the last and has a non-zero block size means the peer will send
            // another flow control, so the timeout runs again until it arrives. With block size 0,
            // CreateMessageBlock takes all remaining data, so that block is always the last.
            if (!messageBlock.LastBlock && messageBlock.BlockSize > 0)
            {
                StartTimeoutTimer();
            }
            else if (messageBlock.LastBlock)
            {
                waitForComplete.SetResult(SendStatus.Complete);
            }
        }

        public void SetSendStatus(SendStatus sendStatus)
        {
            waitForComplete.SetResult(sendStatus);
        }

        public J1939Message StartSending(J1939Message message)
        {
            Pgn = message.Pgn;
            Prio = message.Prio;
            Data.AddRange(message.Data);
            // The payload length is laid into frame bytes 0 and 1, and Utils.SetBit is applied to
            // byte 0; the receiving side decodes the low nibble of byte 0 and byte 1 as a 12-bit
            // length.
            byte[] size = BitConverter.GetBytes(Utils.SwapBytes((ushort)message.Data.Length));
            var frame = new J1939Message
            {
                Prio = Prio,
                Src = MessageAddressInformation.Src,
                Dest = MessageAddressInformation.Dest,
                Pgn = Pgn,
                IsDataPadded = true,
                Data = new byte[8]
            };

            frame.Data[0] = (byte)Utils.SetBit(size[0], 4);
            frame.Data[1] = size[1];
            // This loop needs at least 6 payload bytes, which holds because the sender only
            // segments messages longer than 7 bytes.
            for (byte i = 0; i < 6; i++)
            {
                frame.Data[i + 2] = Data[i];
            }

            // Consecutive frames start after these 6 bytes.
            sendPayloadBytesCounter += 6;

            StartTimeoutTimer();
            return frame;
        }

        public Task<SendStatus> WaitForCompleteAsync()
        {
            return waitForComplete.Task;
        }

        public void WaitReceived()
        {
            // A WAIT flow status only extends a running timeout; it does not start a stopped one.
            if (IsTimeoutTimerActive)
            {
                ResetTimeoutTimer();
            }
        }

        protected override void AfterTimeoutEventHook()
        {
            waitForComplete.SetResult(SendStatus.ErrorTimeout);
        }

        private int sendPayloadBytesCounter;
        private int sequenceNumber;
        private TaskCompletionSource<SendStatus> waitForComplete;

        private static void GetStMinBlockSize(J1939Message msg, out byte blocksize, out byte stMin)
        {
            blocksize = msg.Data[1];
            stMin = msg.Data[2];
        }

        /// <summary>
        /// Wraps the 4-bit sequence number, so 15 is followed by 0.
        /// </summary>
        private static int IncrementPackageIndex(int sequenceNumber)
        {
            sequenceNumber++;

            if (sequenceNumber > 0x0F)
                sequenceNumber = 0;

            return sequenceNumber;
        }

        /// <summary>
        /// Block size 0 means send everything that is left; otherwise the block is blocksize * 7
        /// bytes, clipped to what remains. With 20 bytes, 6 already sent and block size 1, the
        /// block is 7 bytes in one frame, and 13 bytes are then counted as sent.
        /// </summary>
        private MessageBlockToSend CreateMessageBlock(byte stMin, byte blocksize)
        {
            int payLoadSizeOfBlock = Data.Count;
            if (blocksize > 0)
            {
                payLoadSizeOfBlock = blocksize * 7;
            }

            if ((sendPayloadBytesCounter + payLoadSizeOfBlock) > Data.Count)
            {
                payLoadSizeOfBlock = Data.Count - sendPayloadBytesCounter;
            }

            List<byte> temp = Data.GetRange(sendPayloadBytesCounter, payLoadSizeOfBlock);
            var packetsToSend = temp.Count % 7 == 0 ? (temp.Count / 7) : (temp.Count / 7 + 1);
            // Ten zero bytes pad the tail so the last frame can read seven bytes past a short
            // remainder; they go out as padding.
            temp.AddRange(new byte[10]);
            var messageBlock = new MessageBlockToSend(stMin, blocksize);
            for (int i = 0; i < packetsToSend; i++)
            {
                var pos = i * 7;
                byte frameStart = 0x20;
                frameStart += (byte)(sequenceNumber & 0x0F);
                messageBlock.Messages.Add(new J1939Message()
                {
                    Data = new byte[8]
                    {
                        frameStart, temp[pos], temp[1 + pos], temp[2 + pos], temp[3 + pos],
                        temp[4 + pos], temp[5 + pos], temp[6 + pos]
                    },
                    Prio = Prio,
                    Dest = MessageAddressInformation.Dest,
                    Src = J1939NetworkManager.ClientInfo.Address,
                    Pgn = Pgn
                });
                sequenceNumber = IncrementPackageIndex(sequenceNumber);
                // A full 7 bytes is counted even for a short last frame, so the counter can pass
                // Data.Count; this is why LastBlock compares with >=.
                sendPayloadBytesCounter += 7;
            }

            messageBlock.LastBlock = sendPayloadBytesCounter >= Data.Count;

            return messageBlock;
        }
    }
}
