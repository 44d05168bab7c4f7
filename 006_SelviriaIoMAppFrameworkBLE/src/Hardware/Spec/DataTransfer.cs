using System.Text;

namespace Selviria.IoM.AppFramework.BLE.Hardware.Spec
{
    /// <summary>
    /// Byte markers and offsets for the frames the adapter exchanges.
    /// </summary>
    public static class DataTransfer
    {
        public static class CommandFrame
        {
            /// <summary>
            /// Response "OK"
            /// </summary>
            public static readonly byte[] SUCCESS = Encoding.ASCII.GetBytes("_OK\r\n");
            /// <summary>
            /// Response "ERR"
            /// </summary>
            public static readonly byte[] ERROR = Encoding.ASCII.GetBytes("_ERR\r\n");
            /// <summary>
            /// "P"
            /// </summary>
            public const byte STARTMARK = 0x50;
        }

        public static class BleCanFrame
        {
            /// <summary>
            /// "T"
            /// </summary>
            public const byte STARTMARK_29BIT = 0x54;
            /// <summary>
            /// "t"
            /// </summary>
            public const byte STARTMARK_11BIT = 0x74;
        }

        public static class BleStatusFrame
        {
            /// <summary>
            /// "C"
            /// </summary>
            public const byte STARTMARK = 0x43;
            /// <summary>
            /// Length of the payload,
            /// only payload counts, not total frame length.
            /// </summary>
            public const byte PAYLOAD_LENGTH = 8;
            /// <summary>
            /// The indices are offsets inside the payload, which starts at PAYLOAD_INDEX 1 in the
            /// frame; the RSSI byte is therefore at frame byte 3.
            /// </summary>
            public const byte INDEX_CANBUS_NOT_REACHABLE = 0;
            public const byte INDEX_FIFO_OVERFLOW = 1;
            public const byte INDEX_RSSI = 2;
            public const byte INDEX_CONNECTION_INTERVAL = 3;
            public const byte INDEX_SLAVE_LATENCY = 4;
            public const byte INDEX_FIRMWAREVERSION_STM = 5;
            public const byte INDEX_FIRMWAREVERSION_BLE = 6;

            /// <summary>
            /// This status update's entire frame length, has mark(1), payload(8), command end (1 byte)
            /// </summary>
            public const byte FRAME_LENGTH = 10;
        }

        public static class CommonFrame
        {
            public const byte STARTMARK_LENGTH = 1;
            public const byte STARTMARK_INDEX = 0;

            public const byte STOPMARK_LENGTH = 1;
            /// <summary>
            /// Carriage return, which ends every frame.
            /// </summary>
            public const byte STOPMARK = 0x0D;

            public const byte PAYLOAD_INDEX = 1;
        }
    }
}
