/*
 * Shared layout for the eight-byte connection management frames, sent on PGN 60416 at priority 7.
 * Each subclass names its control byte and maps data bytes 1–4. This class puts the control byte
 * in byte 0, the carried PGN in bytes 5–6 (low byte first) and 0 in byte 7. Read works in the
 * other direction: the subclass reads bytes 1–4, then bytes 5–6 become MessagePgn.
 */
using Zenvabex.API.J1939;
using System;
using System.Collections.Generic;

namespace RalroRex.TransportProtocol.Messages
{
    public abstract class ConnectionManagementMessage : ITypedMessage
    {
        public abstract ConnectionManagement.ControlByte ControlByte { get; }

        public abstract J1939Message ToJ1939Message();

        protected abstract void Read(byte byte1, byte byte2, byte byte3, byte byte4);

        public void Read(IReadOnlyList<byte> data)
        {
            // data needs at least seven entries, and byte 0 is not checked against ControlByte.
            Read(data[1], data[2], data[3], data[4]);
            // Byte 7, the carried PGN's third byte, is not kept (MessagePgn holds 16 bits); the
            // addresses come from the CAN id, not from the data.
            ReadMessagePgn(data);
        }

        protected ConnectionManagementMessage() { }

        protected ConnectionManagementMessage(byte sourceAddress, byte destinationAddress, ushort messagePgn)
        {
            SourceAddress = sourceAddress;
            DestinationAddress = destinationAddress;
            MessagePgn = messagePgn;
        }

        #region Properties

        public byte DestinationAddress
        {
            get;
            set;
        }

        public ushort MessagePgn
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
        
        protected void ReadMessagePgn(IReadOnlyList<byte> data)
        {
            // The two bytes are read little-endian: data[5] = 0x00 and data[6] = 0xEF give 0xEF00.
            MessagePgn = (ushort)(data[5] | (data[6] << 8));
        }

        protected J1939Message ToJ1939Message(byte byte1, byte byte2, byte byte3, byte byte4)
        {
            var message = new J1939Message();
            message.Pgn = 60416;
            message.Prio = 7;
            message.Data = new byte[] { (byte)ControlByte, byte1, byte2, byte3, byte4, (byte)(MessagePgn & 0xFF), (byte)((MessagePgn >> 8) & 0xFF), (byte)(0x0) };
            message.Src = SourceAddress;
            message.Dest = DestinationAddress;
            message.Timestamp = TimeSpan.FromTicks(DateTime.Now.Ticks);

            return message;
        }

        protected byte TotalNumberOfPacketsFromMessageLength(ushort messageLength)
        {
            // Each packet holds seven payload bytes, rounded up: 15 bytes give 15 / 7 = 2.14, so 3
            // packets; 14 bytes give exactly 2; 0 bytes give 0.
            return (byte)Math.Ceiling(messageLength / 7f);
        }

        public override string ToString()
        {
            // A new frame is built on each call, so the timestamp shown is the time of the call.
            return ToJ1939Message().ToString();
        }
    }
}
