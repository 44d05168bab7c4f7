/*
 * Models one data packet of a multi-packet transfer: a sequence number and seven payload bytes. It
 * is sent as an eight-byte frame on PGN 60160 at priority 7, with the sequence number first.
 * PacketFromBuffer cuts the numbered seven-byte chunk out of a whole payload. The constructor pads
 * unused payload bytes with 0xFF, and Read fills an existing instance from a received frame.
 */
using Zenvabex.API.J1939;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalroRex.TransportProtocol.Messages
{
    public class DataTransferMessage : ITypedMessage
    {
        public DataTransferMessage() : this(0x00, 0x00, 1, new byte[0])
        {            
        }

        public DataTransferMessage(byte sourceAddress, byte destinationAddress, byte sequenceNumber, byte[] data)
        {
            SourceAddress = sourceAddress;
            DestinationAddress = destinationAddress;
            SequenceNumber = sequenceNumber;
            Data = new byte[7];
            // Padding runs before the copy so bytes past the supplied data stay 0xFF: a 3-byte
            // chunk gives three data bytes followed by four 0xFF. Input longer than 7 bytes is cut
            // off.
            FillPacket();

            if (data.Length > 0)
            {
                Array.Copy(data, Data, Math.Min(data.Length, 7));
            }
        }

        public static DataTransferMessage PacketFromBuffer(byte sourceAddress, byte destinationAddress, byte packetSequenceNumber, byte[] data)
        {
            // Sequence numbers start at 1: packet 3 of a 20-byte payload starts at offset 14 and
            // copies min(6, 7) = 6 bytes. Number 0, or a number past the last chunk, makes the
            // offset or the length negative, and the copy throws.
            var dataOffset = ((packetSequenceNumber - 1) * 7);
            var copyLength = Math.Min(data.Length - dataOffset, 7);

            byte[] buffer = new byte[copyLength];
            
            Array.Copy(data, dataOffset, buffer, 0, copyLength);

            var message =  new DataTransferMessage(sourceAddress, destinationAddress, packetSequenceNumber, buffer);


            return message;
        }

        public void Read(IReadOnlyList<byte> data)
        {
            SequenceNumber = data[0];
            // data[0] is the sequence number and the remaining bytes fill Data. More than eight
            // entries throw, and fewer leave the later Data bytes unchanged.
            Array.Copy(data.ToArray(), 1, Data, 0, data.Count - 1);
        }


        public J1939Message ToJ1939Message()
        {
            byte[] data = new byte[8] { SequenceNumber, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            Array.Copy(Data, 0, data, 1, Data.Length);
            var message = new J1939Message() { Pgn = 60160, Prio = 7, Data = data, Src = SourceAddress, Dest = DestinationAddress, Timestamp = TimeSpan.FromTicks(DateTime.Now.Ticks) };

            return message;
        }

        private void FillPacket()
        {
            for (int i = 0; i < Data.Length; i++)
            {
                Data[i] = 0xFF;
            }
        }

        #region Properties

        public byte[] Data
        {
            get;
        }

        public byte DestinationAddress
        {
            get;
            set;
        }

        public byte SequenceNumber
        {
            get;
            set;
        }

        public byte SourceAddress
        {
            get;
            set;
        }

        #endregion
    }
}
