/*
 * Converts CAN messages to and from a byte frame for BLE transport. The frame holds a start mark
 * (0x54 for 29-bit identifiers, 0x74 for 11-bit), the identifier big-endian, a payload-length
 * byte, the payload and a closing 0x0D. Encoding writes the whole frame into one buffer. Decoding
 * takes the start mark from BleFrame.StartMark and reads the identifier, length and payload from
 * BleFrame.Payload starting at index 0. The ValreZo overloads convert the older message type
 * through these two methods, turning TimeSpan timestamps into raw ticks and back.
 */
using System;
using Selviria.IoM.AppFramework.BLE.Hardware.Spec;
using Zenvabex.API.Can;

#nullable enable

namespace Selviria.IoM.AppFramework.BLE.CAN
{
    internal sealed class CanMessageBleFrameSerializer
    {
        public BleFrame Serialize(CanMessage message)
        {
            var payload = message.Data.AsSpan();
            byte identifierSize = (byte)(message.Is29BitIdentifier ? 4 : 2);
            // Frame size is start mark + identifier + length byte + closing 0x0D + payload; for an
            // 11-bit identifier and 3 data bytes that is 2 + 3 + 3 = 8 bytes: [0x74, id high, id
            // low, 3, d0, d1, d2, 0x0D].
            var frame = new Memory<byte>(new byte[identifierSize + 3 + payload.Length]);
            var frameSpan = frame.Span;

            // Index 0 holds the start mark, so identifier bytes begin at 1 and position ends just
            // past the length byte, where the payload is copied.
            byte position = 1;
            var id = message.Identifier;
            if (message.Is29BitIdentifier)
            {
                frameSpan[0] = 0x54;
                frameSpan[position++] = (byte)((id >> 24) & 0xFF);
                frameSpan[position++] = (byte)((id >> 16) & 0xFF);
                frameSpan[position++] = (byte)((id >> 8) & 0xFF);
                frameSpan[position++] = (byte)(id & 0xFF);
            }
            else
            {
                frameSpan[0] = 0x74;
                frameSpan[position++] = (byte)((id >> 8) & 0xFF);
                frameSpan[position++] = (byte)(id & 0xFF);
            }

            frameSpan[position++] = (byte)payload.Length;
            payload.CopyTo(frameSpan[position..]);
            // The payload copy above ends exactly before this last byte because of the size
            // computed when the buffer was allocated.
            frameSpan[^1] = 0x0D;

            return new BleFrame(frame, message.Timestamp.Ticks);
        }

        public CanMessage Serialize(BleFrame frame)
        {
            var message = new CanMessage { Timestamp = TimeSpan.FromTicks(frame.Timestamp), IsDataPadded = false };

            var buffer = frame.Payload.Span;
            var position = 0;

            switch (frame.StartMark)
            {
                case 0x54:
                    message.Is29BitIdentifier = true;
                    // C# evaluates operands left to right, so the four position++ reads take the
                    // bytes in order, most significant first.
                    message.Identifier = (uint)((buffer[position++] << 24) | (buffer[position++] << 16) | (buffer[position++] << 8) | (buffer[position++]));
                    break;
                case 0x74:
                    message.Is29BitIdentifier = false;
                    message.Identifier = (uint)((buffer[position++] << 8) | (buffer[position++]));
                    break;
                default:
                    throw new System.ArgumentException($"Can't read can message from given ble frame: Expected start mark {(byte)0x74} or {(byte)0x54} at index {(byte)0}");
            }

            // A length byte follows the identifier bytes; a length longer than the remaining
            // buffer makes the slice throw, and the trailing 0x0D is not checked.
            var payloadLength = buffer[position++];
            var payload = new Memory<byte>(new byte[payloadLength]);
            var end = position + payloadLength;
            buffer.Slice(position, end - position)
                  .CopyTo(payload.Span);
            message.Data = payload.ToArray();
            return message;
        }
    
        /// <summary>
        /// The older stack's raw CAN messages take the same layout; their timestamps are UTC ticks.
        /// </summary>
        public BleFrame Serialize(ValreZo.CanMessage message)
        {
            return Serialize(new CanMessage
            {
                Identifier = message.Identifier,
                Is29BitIdentifier = message.Is29BitIdentifier,
                IsDataPadded = message.IsDataPadded,
                Data = message.Data,
                Timestamp = TimeSpan.FromTicks(message.Timestamp)
            });
        }

        /// <summary>
        /// Goes through Serialize(BleFrame), so IsDataPadded always comes back false whatever the
        /// sender set.
        /// </summary>
        public ValreZo.CanMessage SerializeRaw(BleFrame frame)
        {
            CanMessage message = Serialize(frame);
            return new ValreZo.CanMessage
            {
                Identifier = message.Identifier,
                Is29BitIdentifier = message.Is29BitIdentifier,
                IsDataPadded = message.IsDataPadded,
                Data = message.Data,
                Timestamp = message.Timestamp.Ticks
            };
        }
}
}
