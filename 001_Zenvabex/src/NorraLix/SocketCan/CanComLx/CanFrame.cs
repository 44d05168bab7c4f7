using System;

namespace NorraLix.SocketCan.CanComLx
{
    /// <summary>
    /// A classic CAN frame in the layout of Linux' struct can_frame: 4 bytes identifier with the
    /// extended frame flag in bit 31, 1 byte length, 3 bytes padding, 8 data bytes. Read from bytes,
    /// it also takes a CAN FD frame (struct canfd_frame, same header, up to 64 data bytes).
    /// </summary>
    public class CanFrame
    {
        public const int FRAME_SIZE = 16;

        private const uint EFF_FLAG = 0x80000000;

        public CanFrame()
        {
        }

        public CanFrame(byte[] frameBytes)
        {
            uint rawId = BitConverter.ToUInt32(frameBytes, 0);
            IsExtendedFrame = (rawId & EFF_FLAG) != 0;
            Id = (int)(rawId & (IsExtendedFrame ? 0x1FFFFFFFu : 0x7FFu));
            DataLength = Math.Min((int)frameBytes[4], frameBytes.Length - 8);
            Data = frameBytes.AsSpan(8, DataLength).ToArray();
        }

        public int Id { get; set; }

        public bool IsExtendedFrame { get; set; }

        public int DataLength { get; set; }

        public byte[] Data { get; private set; } = new byte[8];

        public byte[] FrameBytes
        {
            get
            {
                byte[] bytes = new byte[FRAME_SIZE];
                BitConverter.GetBytes((uint)Id | (IsExtendedFrame ? EFF_FLAG : 0)).CopyTo(bytes, 0);
                bytes[4] = (byte)DataLength;
                Array.Copy(Data, 0, bytes, 8, Math.Min(DataLength, Data.Length));
                return bytes;
            }
        }
    }
}
