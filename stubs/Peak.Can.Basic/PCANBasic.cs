// Stand-in for PEAK's PCAN-Basic adapter (PCANBasic.dll and its wrapper): the calls PcanWrapper makes,
// over an in-memory bus in this process. Every initialized channel receives what the others write.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;

namespace Peak.Can.Basic
{
    [Flags]
    public enum TPCANStatus : uint
    {
        PCAN_ERROR_OK = 0x00000,
        PCAN_ERROR_QRCVEMPTY = 0x00020,
        PCAN_ERROR_ILLPARAMTYPE = 0x04000,
        PCAN_ERROR_INITIALIZE = 0x40000,
    }

    public enum TPCANMessageType : byte
    {
        PCAN_MESSAGE_STANDARD = 0x00,
        PCAN_MESSAGE_EXTENDED = 0x02,
    }

    public enum TPCANMode : byte
    {
        PCAN_MODE_STANDARD = 0,
        PCAN_MODE_EXTENDED = 2,
    }

    public enum TPCANBaudrate : ushort
    {
        PCAN_BAUD_1M = 0x0014,
        PCAN_BAUD_500K = 0x001C,
        PCAN_BAUD_250K = 0x011C,
        PCAN_BAUD_125K = 0x031C,
    }

    public enum TPCANParameter : byte
    {
    }

    public struct TPCANMsg
    {
        public uint ID;
        public TPCANMessageType MSGTYPE;
        public byte LEN;
        public byte[] DATA;
    }

    public struct TPCANTimestamp
    {
        public uint millis;
        public ushort millis_overflow;
        public ushort micros;
    }

    public static class PCANBasic
    {
        private sealed class Channel
        {
            public readonly ConcurrentQueue<(TPCANMsg, TimeSpan)> Received = new ConcurrentQueue<(TPCANMsg, TimeSpan)>();
            public readonly Dictionary<TPCANParameter, object> Values = new Dictionary<TPCANParameter, object>();
            public uint FilterFrom = 0, FilterTo = uint.MaxValue;
        }

        private static readonly ConcurrentDictionary<ushort, Channel> channels = new ConcurrentDictionary<ushort, Channel>();
        private static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

        /// <summary>
        /// The baud rate is ignored, so channels opened at different rates still hear each other,
        /// unlike PCAN-Basic hardware.
        /// </summary>
        public static TPCANStatus Initialize(ushort channel, TPCANBaudrate baudrate)
            => channels.TryAdd(channel, new Channel()) ? TPCANStatus.PCAN_ERROR_OK : TPCANStatus.PCAN_ERROR_INITIALIZE;

        public static TPCANStatus Uninitialize(ushort channel)
            => channels.TryRemove(channel, out _) ? TPCANStatus.PCAN_ERROR_OK : TPCANStatus.PCAN_ERROR_INITIALIZE;

        public static TPCANStatus Reset(ushort channel)
        {
            if (!channels.TryGetValue(channel, out var c)) return TPCANStatus.PCAN_ERROR_INITIALIZE;
            while (c.Received.TryDequeue(out _)) { }
            return TPCANStatus.PCAN_ERROR_OK;
        }

        public static TPCANStatus GetStatus(ushort channel)
            => channels.ContainsKey(channel) ? TPCANStatus.PCAN_ERROR_OK : TPCANStatus.PCAN_ERROR_INITIALIZE;

        public static TPCANStatus Write(ushort channel, ref TPCANMsg msg)
        {
            if (!channels.ContainsKey(channel)) return TPCANStatus.PCAN_ERROR_INITIALIZE;
            var copy = msg;
            copy.DATA = (byte[])msg.DATA.Clone();
            foreach (var other in channels)
            {
                if (other.Key != channel && copy.ID >= other.Value.FilterFrom && copy.ID <= other.Value.FilterTo)
                {
                    other.Value.Received.Enqueue((copy, clock.Elapsed));
                }
            }
            return TPCANStatus.PCAN_ERROR_OK;
        }

        public static TPCANStatus Read(ushort channel, out TPCANMsg msg, out TPCANTimestamp timestamp)
        {
            msg = default;
            timestamp = default;
            if (!channels.TryGetValue(channel, out var c)) return TPCANStatus.PCAN_ERROR_INITIALIZE;
            if (!c.Received.TryDequeue(out var item)) return TPCANStatus.PCAN_ERROR_QRCVEMPTY;
            msg = item.Item1;
            long micros = (long)(item.Item2.TotalMilliseconds * 1000);
            timestamp.millis = (uint)(micros / 1000);
            timestamp.micros = (ushort)(micros % 1000);
            return TPCANStatus.PCAN_ERROR_OK;
        }

        /// <summary>
        /// Each call replaces the range and ignores the mode; PCAN-Basic widens its filter with
        /// every call instead.
        /// </summary>
        public static TPCANStatus FilterMessages(ushort channel, uint fromID, uint toID, TPCANMode mode)
        {
            if (!channels.TryGetValue(channel, out var c)) return TPCANStatus.PCAN_ERROR_INITIALIZE;
            c.FilterFrom = fromID;
            c.FilterTo = toID;
            return TPCANStatus.PCAN_ERROR_OK;
        }

        /// <summary>
        /// Gives the enum name and ignores the language, where PCAN-Basic returns a descriptive
        /// text.
        /// </summary>
        public static TPCANStatus GetErrorText(TPCANStatus error, ushort language, StringBuilder buffer)
        {
            buffer.Clear().Append(error.ToString());
            return TPCANStatus.PCAN_ERROR_OK;
        }

        public static TPCANStatus GetValue(ushort channel, TPCANParameter parameter, out uint buffer, uint bufferLength)
        {
            buffer = Get(channel, parameter, out var v) && v is uint u ? u : 0;
            return v == null ? TPCANStatus.PCAN_ERROR_ILLPARAMTYPE : TPCANStatus.PCAN_ERROR_OK;
        }

        public static TPCANStatus GetValue(ushort channel, TPCANParameter parameter, out ulong buffer, uint bufferLength)
        {
            buffer = Get(channel, parameter, out var v) && v is ulong u ? u : 0;
            return v == null ? TPCANStatus.PCAN_ERROR_ILLPARAMTYPE : TPCANStatus.PCAN_ERROR_OK;
        }

        public static TPCANStatus GetValue(ushort channel, TPCANParameter parameter, StringBuilder buffer, uint bufferLength)
        {
            if (!Get(channel, parameter, out var v) || v == null) return TPCANStatus.PCAN_ERROR_ILLPARAMTYPE;
            buffer.Clear().Append(v);
            return TPCANStatus.PCAN_ERROR_OK;
        }

        public static TPCANStatus SetValue(ushort channel, TPCANParameter parameter, ref uint buffer, uint bufferLength) => Set(channel, parameter, buffer);

        public static TPCANStatus SetValue(ushort channel, TPCANParameter parameter, ref ulong buffer, uint bufferLength) => Set(channel, parameter, buffer);

        public static TPCANStatus SetValue(ushort channel, TPCANParameter parameter, string buffer, uint bufferLength) => Set(channel, parameter, buffer);

        private static bool Get(ushort channel, TPCANParameter parameter, out object value)
        {
            value = null;
            return channels.TryGetValue(channel, out var c) && c.Values.TryGetValue(parameter, out value);
        }

        private static TPCANStatus Set(ushort channel, TPCANParameter parameter, object value)
        {
            if (!channels.TryGetValue(channel, out var c)) return TPCANStatus.PCAN_ERROR_INITIALIZE;
            c.Values[parameter] = value;
            return TPCANStatus.PCAN_ERROR_OK;
        }
    }
}
