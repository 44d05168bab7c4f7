using ValreZo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace RalroRex
{
    using ILogger = DalroDex.ILogger;
    using Logger = DalroDex.Logger;
    using ISO11783Name = DalroDex.ISO11783Name;
    using J1939Name = DalroDex.J1939Name;
    using Utils = DalroDex.Utils;
    using MessageProcessingPriority = DalroDex.MessageProcessingPriority;

    /// <summary>
    ///     CAN Protocoll J1939 Stack Implementation.
    /// </summary>
    /// <remarks>
    ///     There are a few limitation in this implementation:
    ///     - This client will only supports Address Claiming (PGN:0xEE00) if the preferred address is 254 or smaller then 128.
    ///     - Other clients will not be forwarded on the CAN Interface.
    ///     - This CAN Client will not support PGN above the PDU format 1
    ///     - Because of the implementation of SendMessage it must be blocked if an CAN Error occure.
    /// </remarks>
    public class J1939Client : IJ1939Client, IDisposable
    {
        /// <summary>
        ///     PGN of ACL packets
        /// </summary>
        private const byte ACL_PGN = 0xEE;

        /// <summary>
        ///     250ms plus 0.6ms times 255 according the J1939 Protocoll
        /// </summary>
        private const int ACL_REQ_MAX_WAIT = 403;

        /// <summary>
        ///     Global Adress
        /// </summary>
        private const byte GLOBAL_AD = 0xFF;

        /// <summary>
        ///     NULL Adress
        /// </summary>
        internal const byte NULL_AD = 0xFE;

        /// <summary>
        ///     Default J1939 priority for request/acl PDU.
        /// </summary>
        private const byte PRIO = 0x06;

        /// <summary>
        ///     PGN of Request packets.
        /// </summary>
        private const byte REQ_PGN = 0xEA;

        /// <summary>
        ///     TAG for Android Log
        /// </summary>
        private const string TAG = "J1939_CLIENT";

        /// <summary>
        /// Shared by the claim logic and SendMessage. Subscribe calls Init on it before anything is
        /// sent.
        /// </summary>
        private ValreZo.ICanClient canHelper = null;

        /// <summary>
        ///     True if client claim its address
        /// </summary>
        private bool claimingAddress = false;

        /// <summary>
        ///     Timeout the Claiming Address
        /// </summary>
        private Timer claimingAddressTimer = null;

        /// <summary>
        ///     Current used address
        /// </summary>
        private byte actualAddress = 0;

        /// <summary>
        ///     Prefered address
        /// </summary>
        private byte initialAddress = 0;


        /// <summary>
        ///     Logging Interface
        /// </summary>
        private ILogger logger = null;

        /// <summary>
        ///     Client ISO11783/J1939 Name
        /// </summary>
        private J1939Name name = null;

        /// <summary>
        /// PGNs passed to J1939MsgRcv. It is checked only while IsPgnFilterActivated is true;
        /// otherwise every 29-bit frame passes.
        /// </summary>
        private HashSet<ushort> pgnFilter;

        /// <summary>
        /// Per PGN, a byte position in Data and the values allowed at that position. Used only
        /// while IsPgnFilterActivated is true.
        /// </summary>
        private Dictionary<ushort, MuxFilter> pgnMuxFilter;

        /// <summary>
        ///     True if client asks for all devices connect to the j1939-canif.
        /// </summary>
        private bool requestingAddresses = false;

        /// <summary>
        ///     Timeout the request Address Claim
        /// </summary>
        private Timer requestingAddressTim;

        /// <summary>
        ///     Indicator True if CanMessage should be received.
        /// </summary>
        private bool startReceive = false;

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="name">Client name.</param>
        /// <param name="initialAddress">Preffered address.</param>
        public J1939Client(J1939Name name, byte initialAddress) : this(name, initialAddress, CanClientFactory.Instance.GetCanClient())
        {
        }



        /// <summary>
        /// Maps each NAME seen on the bus to its address, including this client's own entry. Always
        /// accessed under busClientsLock, because timer callbacks and receive handlers run on other
        /// threads.
        /// </summary>
        private Dictionary<J1939Name, byte> busClients = new Dictionary<J1939Name, byte>();
        private object busClientsLock = new object();

        public J1939Client(J1939Name name, byte initialAddress, ICanClient canClient)
        {
            // Receiving starts switched off, so both handlers attached below drop every frame
            // until Subscribe sets startReceive.
            this.startReceive = false;
            this.IsPgnFilterActivated = false;

            this.pgnFilter = new HashSet<ushort>();
            this.pgnMuxFilter = new Dictionary<ushort, MuxFilter>();

            this.name = name;
            this.initialAddress = initialAddress;
            // Starting at NULL_AD makes the first requestForAddressClaim adopt initialAddress as
            // the working address.
            this.actualAddress = NULL_AD;
            this.logger = Logger.Instance;
            this.canHelper = canClient;
            // Both handlers see every frame from the CAN client. Dispose detaches both, and both
            // check startReceive themselves.
            this.canHelper.CanMsgReceived += new EventHandler<CanMsgRecvEventArgs>(this.canMsgReceived);
            this.canHelper.CanMsgReceived += CanMsgReceivedForForwarding;
        }

        /// <summary>
        ///     Indication event for the clients address claim is done.
        /// </summary>
        public event EventHandler<AddressClaimDoneEventArgs> AddressClaimDone;

        public event EventHandler<NameAddressEventArgs> AddressChanged;

        /// <summary>
        ///     Indication event for the request for address claim.
        /// </summary>
        public event EventHandler<AddressEventArgs> GetRequestForAddressClaim;

        /// <summary>
        ///     Indication event for J1939 message received.
        /// </summary>
        public event EventHandler<J1939Message> J1939MsgRcv;

        /// <summary>
        /// Setting an address resets to NULL_AD, so the next claim round adopts the new preferred
        /// value. Without force, nothing is sent while a request is still pending.
        /// </summary>
        public byte Address
        {
            get
            {
                return this.actualAddress;
            }

            set
            {
                this.initialAddress = value;
                this.actualAddress = NULL_AD;
                this.requestForAddressClaim(false);
            }
        }

        public Dictionary<J1939Name, byte> BusClients
        {
            get
            {
                // Returns a copy taken under the lock, so callers can enumerate it while frames
                // keep arriving.
                lock (busClientsLock)
                {
                    return new Dictionary<J1939Name, byte>(this.busClients);
                }

            }
        }

        public J1939Name Name
        {
            get
            {
                return this.name;
            }

            // Re-runs the claim with the new NAME unless a request is already pending.
            set
            {
                this.name = value;
                this.requestForAddressClaim(false);
            }
        }

        public bool IsPgnFilterActivated
        {
            get;
            set;
        }

        public void RegisterPgnFilter(ushort pgn)
        {
            // Registering the same PGN twice has no effect.
            this.pgnFilter.Add(pgn);
        }

        public void RegisterPgnFilter(ushort pgn, byte muxPos, byte muxVal)
        {
            RegisterPgnFilter(pgn);
            // The first registration for a PGN fixes the mux position. Later calls only add
            // values, and a different muxPos is ignored.
            if (!pgnMuxFilter.ContainsKey(pgn))
            {
                pgnMuxFilter.Add(pgn, new MuxFilter() { Position = muxPos });
            }
            pgnMuxFilter[pgn].Value.Add(muxVal);
        }

        public void SendMessage(J1939Message msg)
        {
            // J1939Message is a struct passed by value, so this sets Src only on the local copy.
            // While no address is held, the source is NULL_AD.
            msg.Src = this.Address;

            CanMessage canMsg = new CanMessage();
            canMsg.Identifier = Utils.Gen29BitCanId(msg.Prio, msg.Pgn, msg.Dest, msg.Src);
            canMsg.Is29BitIdentifier = true;
            canMsg.IsDataPadded = false;
            canMsg.Timestamp = msg.Timestamp;
            canMsg.ProcessingPriority = msg.ProcessingPriority;
            canMsg.Data = msg.Data;
            this.canHelper.SendMsg(canMsg);
        }

        public void Subscribe()
        {
            // Init must come before the claim request, and force=true sends the request even if
            // one is marked pending.
            this.canHelper.Init();
            this.startReceive = true;
            this.requestForAddressClaim(true);
            return;
        }

        public void Unsubscribe()
        {
            this.startReceive = false;
        }

        /// <summary>
        ///     Event handler for the CAN messaging system.
        /// </summary>
        /// <param name="sender">Source CAN device.</param>
        /// <param name="e">CAN message.</param>
        private void canMsgReceived(object sender, CanMsgRecvEventArgs e)
        {
            // if flag is false do not proceed otherwise capture log events
            if (!this.startReceive)
            {
                return;
            }

            // if request, check request type. In case request global address claming addresses otherwise send address claim.
            if (((e.CanMsg.Identifier & 0xFF0000) >> 16) == REQ_PGN)
            {
                // The requested PGN sits in Data[0..2], low byte first, with the PF byte at index
                // 1 (same layout as the request built in requestForAddressClaim). A request with
                // fewer than two data bytes throws here.
                if (e.CanMsg.Data[1] == ACL_PGN)
                {
                    byte destAddr = (byte)(e.CanMsg.Identifier & 0xFF);
                    byte sourceAddr = (byte)((e.CanMsg.Identifier & 0xFF00) >> 8);


                    this.GetRequestForAddressClaim?.Invoke(this, new AddressEventArgs(destAddr));//Event request for ACL
                    // The byte at bits 8–15 is compared with the global address and this client's
                    // address. Only those requests get an answer.
                    if ((sourceAddr == GLOBAL_AD) || (sourceAddr == this.Address))
                    {
                        if (sourceAddr == GLOBAL_AD)
                        {
                            // A global request starts a new round, so the list is cut back to this
                            // client's own entry before the answers arrive.
                            clearBusTopology();
                        }

                        this.requestingAddresses = false;

                        // sendAddressClaimed does nothing while claimingAddress is true, so the
                        // flag is cleared to force the reply out.
                        this.claimingAddress = false;
                        this.sendAddressClaimed();
                    }
                }
            }

            // if address claim message is received manage local device topology.
            if ((e.CanMsg.Identifier & 0xFF0000) == 0xEE0000)
            {
                // The low identifier byte is the claimer's address. The data is its NAME.
                byte sourceAddr = (byte)(e.CanMsg.Identifier & 0xFF);
                J1939Name clientName = new J1939Name(e.CanMsg.Data);

                if (this.claimingAddress)
                {
                    // Each claim seen during our own window restarts the 403 ms timer, so
                    // checkAddressClaim runs only once the bus has been quiet for
                    // ACL_REQ_MAX_WAIT.
                    this.claimingAddressTimer.Change(ACL_REQ_MAX_WAIT, Timeout.Infinite);
                }

                lock (busClientsLock)
                {
                    // Keyed by NAME: a known NAME that reappears with a new address overwrites its
                    // entry, keeping one entry per NAME.
                    if (!busClients.ContainsKey(clientName))
                    {
                        logger.Debug(TAG, "New external client detected: " + sourceAddr.ToString("X2") + "Name:\n" + clientName.ToFormattedString());
                        busClients.Add(clientName, sourceAddr);
                    }
                    else
                    {
                        logger.Debug(TAG, "Existing external client detected: " + sourceAddr.ToString("X2") + " Name:\n" + clientName.ToFormattedString());
                        busClients[clientName] = sourceAddr;
                    }
                } //Lock
                // Raised for every claim received, even when the address is unchanged, and outside
                // the lock.
                AddressChanged?.Invoke(this, new NameAddressEventArgs(clientName, sourceAddr));

                // The lower NAME value wins the address. This client moves only if the other NAME
                // is lower. Equal NAMEs change nothing.
                if (sourceAddr == this.actualAddress)
                {
                    // Address conflicit
                    if (clientName.Value < this.name.Value)
                    {
                        // client has lower prio - find new address.
                        logger.Debug(TAG, "Address conflict. Clients prio is lower so generate a new address.");
                        logger.Debug(TAG, "Address conflict. Old address: " + this.actualAddress.ToString("X2"));
                        // This can end at NULL_AD when the NAME cannot pick an arbitrary address
                        // or no address from 128 to 247 is free.
                        this.setNextFreeAddress();
                        logger.Debug(TAG, "Address conflict. New address: " + this.actualAddress.ToString("X2"));
                        this.claimingAddress = false;
                        this.sendAddressClaimed();
                    }
                    else if (clientName.Value == this.name.Value)
                    {
                        logger.Error(TAG, "Detected same name on the bus.");
                    }
                    else
                    {
                        // client has higher prio - keep the address and claim it again.
                        logger.Debug(TAG, "Address conflict. Clients prio is higher so generate no new address.");
                        this.claimingAddress = false;
                        this.sendAddressClaimed();
                    }
                }
            }
        }

        /// <summary>
        ///     Event handler for the CAN messaging system for forwarding purpose.
        /// </summary>
        /// <param name="sender">Source CAN device.</param>
        /// <param name="e">CAN message.</param>
        private void CanMsgReceivedForForwarding(object sender, CanMsgRecvEventArgs e)
        {
            // if flag is false do not proceed otherwise capture log events
            if (!this.startReceive)
            {
                return;
            }

            // 11-bit frames are not J1939 and are never forwarded.
            if (!e.CanMsg.Is29BitIdentifier)
            {
                return;
            }


            // The Identifier setter splits out prio, PGN, dest and src. The Data setter throws on
            // null or oversized payloads.
            J1939Message m = new J1939Message
            {
                Identifier = e.CanMsg.Identifier,
                Data = e.CanMsg.Data,
                Timestamp = e.CanMsg.Timestamp,
                ProcessingPriority = e.CanMsg.ProcessingPriority
            };

            if (!this.pgnFilter.Contains(m.Pgn) && this.IsPgnFilterActivated)
            {
                return;
            }

            bool muxFilterSucc = false;
            // The mux check applies only to PGNs with a mux entry. A frame shorter than Position+1
            // bytes throws on the index.
            if (pgnMuxFilter.ContainsKey(m.Pgn) && IsPgnFilterActivated)
            {
                muxFilterSucc = pgnMuxFilter[m.Pgn].Value.Contains(m.Data[pgnMuxFilter[m.Pgn].Position]);
            }
            else//no more check
            {
                muxFilterSucc = true;
            }

            if (!muxFilterSucc)
                return;

            if (this.J1939MsgRcv != null)
            {
                J1939MsgRcv(this, m);
            }
        }

        /// <summary>
        ///     Generate device topology and call the done event.
        /// </summary>
        private void checkAddressClaim()
        {
            // Duplicate addresses are only logged here, not resolved.
            HashSet<byte> fullBusAddresses = new HashSet<byte>();
            Dictionary<J1939Name, byte> snapshot;

            this.logger.Debug(TAG, "checkAddressClaim");
            
            lock (busClientsLock)
            {
                foreach (J1939Name item in this.busClients.Keys)
                {
                    if (!fullBusAddresses.Add(this.busClients[item]))
                    {
                        this.logger.Error(TAG, "Topology error, duplicated address " + busClients[item].ToString("X2"));
                    }
                    this.logger.Debug(TAG, "Bus Client " + this.busClients[item].ToString("X2"));
                }
                snapshot = new Dictionary<J1939Name, byte>(this.busClients);
            }
            // Handlers get a copy of the list plus this client's NAME and final address.
            this.AddressClaimDone?.Invoke(this, new AddressClaimDoneEventArgs(snapshot, this.name, this.actualAddress));
        }

        private void clearBusTopology()
        {
            lock (busClientsLock)
            {
                this.busClients.Clear();
                // The own entry is re-added so setNextFreeAddress treats this client's address as
                // taken.
                this.busClients.Add(this.name, this.actualAddress);
            }
        }

        /// <summary>
        ///     send Request for Address Claim
        /// </summary>
        private void requestForAddressClaim(bool force)
        {
            this.logger.Info(TAG, "Request for Address Claim, requesting=" + this.requestingAddresses);
            // Without force, a pending request suppresses a new one.
            if( !this.requestingAddresses || force)
            {
                const int maxSupSupport = 250;
                System.Random rnd = new System.Random();
                // Waits 250 + round(r × 0.6) ms with r in 0..255, so 250–403 ms. For example, r =
                // 100 gives 310 ms.
                int waitfor = (int)(maxSupSupport + Math.Round(rnd.Next(0, 256) * 0.600));

                // On the first round actualAddress is still NULL_AD, so the request goes out from
                // the null address.
                uint identifier = Utils.Gen29BitCanId(PRIO, REQ_PGN, GLOBAL_AD, this.actualAddress);
                // The requested PGN is three bytes, low byte first, with ACL_PGN in the middle
                // byte.
                byte[] canMessageTemplate = new byte[] { 0x00, ACL_PGN, 0x00 };

                this.requestingAddresses = true;
                // The list is cleared before sending so that answers to this request are not wiped
                // out.
                this.clearBusTopology();
                CanMessage canMsg = new CanMessage();
                canMsg.Data = canMessageTemplate;
                canMsg.Identifier = identifier;
                canMsg.IsDataPadded = false;
                canMsg.Is29BitIdentifier = true;
                canMsg.Timestamp = DateTime.Now.Ticks;
                canMsg.ProcessingPriority = MessageProcessingPriority.HighPriority;

                if (this.canHelper.SendMsg(canMsg))
                {
                    logger.Info(TAG, "Request for address claim: " + identifier.ToString("X2"));
                }
                else
                {
                    logger.Error(TAG, "CanHelper Error while send Request for address claim: " + identifier.ToString("X2"));
                }

                // Only when no address is held. An address that is already in use is kept on
                // re-requests.
                if (this.actualAddress == NULL_AD)
                {
                    this.actualAddress = initialAddress;
                    lock (busClientsLock)
                    {
                        this.busClients[this.name] = this.actualAddress;
                    }
                    AddressChanged?.Invoke(this, new NameAddressEventArgs(name, actualAddress));
                }


                // Callback, if called send Address Claimed
                this.requestingAddressTim = new System.Threading.Timer(
                    new TimerCallback(
                        (object o) =>
                        {
                            this.requestingAddresses = false;
                            this.sendAddressClaimed();
                        }
                        ),
                    null,
                    waitfor,
                    Timeout.Infinite);
            }
        }

        /// <summary>
        ///     Send Address Claim to all clients
        /// </summary>
        private void sendAddressClaimed()
        {

            // At most one claim is in flight. The ACL_REQ_MAX_WAIT timer below clears the flag.
            if (!this.claimingAddress)
            {
                uint identifier = Utils.Gen29BitCanId(PRIO, ACL_PGN, GLOBAL_AD, this.actualAddress);
                byte[] data = this.name.Bytes;

                this.claimingAddress = true;
                if(this.canHelper.SendMsg(identifier, data, MessageProcessingPriority.LowPriority))
                {
                    logger.Info(TAG, "Send Address claimed: " + this.actualAddress.ToString("X2"));
                }
                else
                {
                    logger.Error(TAG, "CanHelper Error while send Address claimed: " + identifier.ToString("X2"));
                }

                //Callback, if called event for own address claim.
                this.claimingAddressTimer = new Timer(
                    new TimerCallback(
                        (object o) =>
                        {
                            this.claimingAddress = false;
                            this.checkAddressClaim();
                        }
                        ),
                    null,
                    ACL_REQ_MAX_WAIT,
                    Timeout.Infinite);
            }
        }

        /// <summary>
        ///     Verify if address allready exist and change to next free.
        /// </summary>
        private void setNextFreeAddress()
        {
            byte clientAddress = NULL_AD;

            lock (busClientsLock)
            {
                // Only a NAME with AAC equal to 0x01 searches for a new address. Any other NAME
                // falls back to NULL_AD.
                if (this.name.AAC == 0x01)
                {
                    bool freeAddress = false;
                    clientAddress = 128;
                    while (!freeAddress)
                    {
                        if (this.busClients.Values.Contains(clientAddress))
                        {
                            // The byte wraps from 255 to 0. If 128..255 are all taken, the search
                            // ends below 128 and is rejected just below.
                            clientAddress++;
                        }
                        else
                        {
                            freeAddress = true;
                        }
                    }

                    // Only 128–247 are accepted. For example, if 128..247 are all taken the search
                    // stops at 248 and yields NULL_AD.
                    if ((clientAddress < 128) || (clientAddress > 247))
                    {
                        clientAddress = NULL_AD;
                    }
                }

                this.actualAddress = clientAddress;
                // The own entry is updated even when the result is NULL_AD.
                this.busClients[this.name] = this.actualAddress;
            }
            AddressChanged?.Invoke(this, new NameAddressEventArgs(name, actualAddress));
        }
        #region IDispose

        /// <summary>
        ///     Dispose method for suppression of Finalize ate GarbageCollector.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        ///     Dispose method for suppression of Finalize ate GarbageCollector.
        /// </summary>
        /// <param name="diposeAll">Dispose flag.</param>
        protected virtual void Dispose(bool diposeAll)
        {
            // A new delegate for the same method and target compares equal, so this removes the
            // handler added in the constructor.
            this.canHelper.CanMsgReceived -= new EventHandler<CanMsgRecvEventArgs>(this.canMsgReceived);
            this.canHelper.CanMsgReceived -= CanMsgReceivedForForwarding;
        }
        #endregion IDispose
    }
}
