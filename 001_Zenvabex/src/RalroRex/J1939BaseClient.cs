/*
 * Bridges a CAN client to J1939 in both directions. Outgoing messages are packed into 29-bit CAN
 * frames, and incoming extended frames are turned into J1939 messages and raised through
 * J1939MsgRcv. Incoming frames pass only while StartReceive is set, and when IsPgnFilterActivated
 * is set they must also match a registered PGN and, if one is registered, a multiplexer byte. The
 * constructor subscribes to the unbuffered receive event and Dispose unsubscribes from it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Zenvabex.API.Can;
using Zenvabex.API.J1939;
using Zenvabex.Can;
using Zenvabex.Util;

namespace RalroRex
{
    public sealed class J1939BaseClient : IJ1939BaseClient, IJ1939BasicConfiguration
    {
        private ICanClientInternal canClient;
        private HashSet<ushort> pgnFilter;
        /// <summary>
        /// Per PGN, this holds a data byte position and the byte values accepted at that position.
        /// </summary>
        private Dictionary<ushort, MuxFilter> pgnMuxFilter;

        public J1939BaseClient(ICanClientInternal canClient)
        {
            this.canClient = canClient;
            this.canClient.CanMsgReceivedUnbuffered += CanMsgReceivedForForwarding;
            this.pgnFilter = new HashSet<ushort>();
            this.pgnMuxFilter = new Dictionary<ushort, MuxFilter>();

        }

        public event EventHandler<J1939Message> J1939MsgRcv;

        public bool IsPgnFilterActivated { get; set; }

        public bool StartReceive { get; set; }

        public void Dispose()
        {
            this.canClient.CanMsgReceivedUnbuffered -= CanMsgReceivedForForwarding;
        }

        public void RegisterPgnFilter(ushort pgn)
        {
            this.pgnFilter.Add(pgn);
        }

        /// <summary>
        /// The first call for a PGN fixes the mux position. Later calls for the same PGN only add
        /// accepted values, and a different muxPos is ignored.
        /// </summary>
        public void RegisterPgnFilter(ushort pgn, byte muxPos, byte muxVal)
        {
            RegisterPgnFilter(pgn);

            if (!this.pgnMuxFilter.ContainsKey(pgn))
            {
                this.pgnMuxFilter.Add(pgn, new MuxFilter() { Position = muxPos });
            }
            this.pgnMuxFilter[pgn].Value.Add(muxVal);
        }

        public async Task SendMessageAsync(J1939Message msg)
        {
            CanMessage canMsg = new CanMessage();
            // The identifier is built from priority, PGN, destination and source, and the frame is
            // marked as 29-bit.
            canMsg.Identifier = Utils.Gen29BitCanId(msg.Prio, msg.Pgn, msg.Dest, msg.Src);
            canMsg.Is29BitIdentifier = true;
            canMsg.IsDataPadded = msg.IsDataPadded;
            canMsg.Timestamp = msg.Timestamp;
            canMsg.Data = msg.Data;

            await this.canClient.SendMsgAsync(canMsg).ConfigureAwait(false);
        }

        /// <summary>
        /// This runs synchronously on the CAN client's event, so subscribers to J1939MsgRcv run in
        /// that context too.
        /// </summary>
        private void CanMsgReceivedForForwarding(object sender, CanMsgRecvEventArgs e)
        {
            if (!StartReceive)
            {
                return;
            }
            // 11-bit frames are not J1939 and are dropped.
            if (!e.CanMsg.Is29BitIdentifier)
            {
                return;
            }

            J1939Message msg = new J1939Message();
            msg.Identifier = e.CanMsg.Identifier;
            msg.Data = e.CanMsg.Data;
            msg.Timestamp = e.CanMsg.Timestamp;

            // With the filter off, every 29-bit frame passes regardless of registrations.
            if (!this.pgnFilter.Contains(msg.Pgn) && this.IsPgnFilterActivated)
            {
                return;
            }
            bool isMuxFilterList;
            if (this.pgnMuxFilter.ContainsKey(msg.Pgn) && this.IsPgnFilterActivated)
            {
                MuxFilter muxFilter = this.pgnMuxFilter[msg.Pgn];
                // Null data or data too short for the position rejects the frame. For example,
                // after RegisterPgnFilter(0xEF00, 0, 0x05), a 0xEF00 frame passes when Data[0] is
                // 0x05 and is dropped when it is 0x06.
                isMuxFilterList = msg.Data != null &&
                    muxFilter.Position < msg.Data.Length &&
                    muxFilter.Value.Contains(msg.Data[muxFilter.Position]);
            }
            else
            {
                isMuxFilterList = true;
            }
            if (!isMuxFilterList)
            {
                return;
            }
            this.J1939MsgRcv?.Invoke(this, msg);
        }
    }
}
