/*
 * Turns the raw J1939 stream into product database messages. The constructor subscribes to the
 * bus's Received event. Each frame is then filtered by payload, destination, PGN and first byte.
 * Frames that pass are raised again as J1939MessageReceived, which every BaseSequence instance
 * listens to.
 */
using System;
using Selviria.IoM.AppFramework.BLE.CAN;
using Selviria.IoM.AppFramework.Core.Messaging;
using RalroRex;
using System.Runtime.CompilerServices;

// Allow joined access testing if required
[assembly: InternalsVisibleTo("IoMDataService_Tests")]

namespace Selviria.IoM.ProductDatabase
{
    public class ProductDbMessageReceiver
    {
        private readonly IJ1939 j1939;

        public event EventHandler<MessageEventArgs<J1939Message>> J1939MessageReceived;

        /// <summary>Constructor</summary>
        public ProductDbMessageReceiver(IJ1939 j1939)
        {
            this.j1939 = j1939;
            j1939.Received += this.OnJ1939MessageReceived;
        }

        /// <summary>event handler for received messages</summary>
        /// <param name="sender">sender</param>
        /// <param name="e">J1939 message to be decoded</param>
        private void OnJ1939MessageReceived(object sender, MessageEventArgs<J1939Message> e)
        {
            // Empty or missing payloads are dropped first, so the checks below can index Data[0].
            if ((e.Message.Data == null) || (e.Message.Data.Length == 0))
            {
                return;
            }

            // Accepts frames addressed to this node's own J1939 address or to the broadcast
            // destination 0xFF; all others are ignored.
            if ((this.j1939.Address != e.Message.Dest) && (e.Message.Dest != 0xFF))
            {
                return;
            }

            if (e.Message.Pgn == ProductDbService.MESSAGE_PGN)
            {
                // Requires at least two bytes and a first byte other than 0xFF. For example,
                // {0x06, 0x02} passes, while {0x06} and {0xFF, 0x01} are dropped.
                if (e.Message.Data.Length > 1)
                {
                    if (e.Message.Data[0] != 0xFF)
                    {
                        this.J1939MessageReceived?.Invoke(this, e);
                    }
                }
            }
        }
    }
}
