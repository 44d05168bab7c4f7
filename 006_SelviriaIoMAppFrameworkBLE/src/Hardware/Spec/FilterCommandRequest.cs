/*
 * Encodes a CAN filter assignment as a binary command frame. The frame holds the three-byte
 * header, the slot number, a fixed configuration byte, the filter value, the mask, and a
 * carriage-return terminator, in that order.
 */
using Selviria.IoM.AppFramework.BLE.Filters;
using Zenvabex.Can.Filters;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Selviria.IoM.AppFramework.BLE.Hardware.Spec
{
    internal sealed class FilterCommandRequest : BleCommandRequest
    {
        public FilterSlot Slot
        {
            get;
        }
        public IFilterConfiguration Filter
        {
            get;
        }

        public FilterCommandRequest(FilterSlot slot, IFilterConfiguration filter)
        {
            Slot = slot;
            Filter = filter;
        }

        public override ReadOnlyMemory<byte> ToFrame()
        {
            var frame = new List<byte>(14);
            frame.AddRange(MESSAGE_HEADER);
            // The slot enum is cast straight to one byte, so its numeric value goes into the frame
            // as-is.
            frame.Add((byte)Slot);
            frame.Add(DEFAULT_CONFIGURATION);
            // BitConverter follows machine byte order. On a little-endian machine, reversing puts
            // the most significant byte first. The number of bytes depends on the type of
            // Filter.Value.
            var filter = BitConverter.GetBytes(Filter.Value).Reverse();
            frame.AddRange(filter);
            var mask = BitConverter.GetBytes(Filter.Mask).Reverse();
            frame.AddRange(mask);
            frame.AddRange(MESSAGE_END);

            return frame.ToArray();
        }

        private static readonly byte[] MESSAGE_HEADER = { (byte)'F', (byte)'+', (byte)'M' };
        private const byte CONFIGURATION_ACTIVATED = 0x01;
        private const byte CONFIGURATION_EXTENDED_CANID = 0x10;
        /// <summary>
        /// Combines to 0x11. Every request sends this value, whatever filter is given.
        /// </summary>
        private const byte DEFAULT_CONFIGURATION = CONFIGURATION_ACTIVATED | CONFIGURATION_EXTENDED_CANID;
        private static readonly byte[] MESSAGE_END = { 0x0D };
    }
}
