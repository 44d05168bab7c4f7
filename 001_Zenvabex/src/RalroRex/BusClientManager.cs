/*
 * Tracks which source address each J1939 NAME on the bus holds, including the local client's own
 * NAME, and resolves address conflicts for that own entry. SetClientInfo must run first, because
 * until the own NAME is set AddEcu, the conflict checks and the reset methods do nothing. Received
 * claims go into AddEcu, then CheckAndSetClientAddress may move the own entry to a new address and
 * CheckBusTopoErrors reports whether another NAME still shares it. oldAddress keeps the previous
 * own address, which callers read through IsAddressChanged and OldAddress. Each property and
 * method after the constructor does its work under one shared AsyncLock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Zenvabex.API.J1939;
using Zenvabex.API.Logging;
using Zenvabex.Isobus;
using Nito.AsyncEx;

namespace RalroRex
{
    public class BusClientManager : IBusClientManager
    {
        // Variables
        private const string TAG = "BusClientManager";

        /// <summary>
        /// Maps a NAME's 64-bit value to its current address, and the own NAME is one of the keys.
        /// NULL_AD as a value means the NAME holds no address.
        /// </summary>
        private ConcurrentDictionary<UInt64, byte> busClients;

        // Initial address = Address of local UDS Client
        private byte initialAddress;

        /// <summary>
        /// This is taken synchronously by every member, and it is not reentrant, so code holding it
        /// must not call another locked member of this class.
        /// </summary>
        private AsyncLock lockObj;
        private ILogger logger;
        /// <summary>
        /// Own NAME, which stays null until SetClientInfo stores a copy of the caller's NAME.
        /// </summary>
        private J1939Name name;

        // Address of client before last address change. This is required to send AddressClaim response to old address.
        private byte oldAddress;

        public BusClientManager(ILogger logger)
        {
            this.lockObj = new AsyncLock();
            this.busClients = new ConcurrentDictionary<UInt64, byte>();
            this.logger = logger;

            this.name = null;
            this.initialAddress = ProtocolReservedAddresses.NULL_AD;
            this.oldAddress = ProtocolReservedAddresses.NULL_AD;
        }

        /// <summary>
        /// Returns NULL_AD when no own NAME is set yet or when its entry is missing from
        /// busClients.
        /// </summary>
        public byte Address
        {
            get
            {
                using (this.lockObj.Lock())
                {
                    byte address;
                    if (this.name != null && this.busClients.TryGetValue(this.name.Value, out address))
                    {
                        return address;
                    }
                    else
                    {
                        return ProtocolReservedAddresses.NULL_AD;
                    }
                }
            }
        }

        /// <summary>
        /// Indexes busClients directly, so the own NAME must be set and present. It is true after
        /// SetInitialAddress or CheckAndSetClientAddress changed the own address, until
        /// RememberActualAddressAsOldAddress resets the baseline.
        /// </summary>
        public bool IsAddressChanged
        {
            get
            {
                using (this.lockObj.Lock())
                {
                    return (this.busClients[this.name.Value] != this.oldAddress);
                }
            }
        }

        public J1939Name Name
        {
            get
            {
                using (this.lockObj.Lock())
                {
                    return this.name;
                }
            }
        }

        public byte OldAddress
        {
            get
            {
                using (this.lockObj.Lock())
                {
                    return this.oldAddress;
                }
            }
        }

        /// <summary>
        /// Claims are ignored while the own NAME is unknown. The update rules apply to any NAME,
        /// including the own one.
        /// </summary>
        public void AddEcu(J1939Name srcName, byte source)
        {
            using (this.lockObj.Lock())
            {
                if (this.name != null)
                {
                    if (!this.busClients.ContainsKey(srcName.Value))
                    {
                        this.logger.Debug(TAG, "New external client detected: 0x" + source.ToString("X2") + "Name:\n" + srcName.ToFormattedString(), LoggerType.ProtocolHandling);
                        // An unknown NAME that reports NULL_AD is not recorded, so entries from
                        // this method never carry NULL_AD.
                        if (source != ProtocolReservedAddresses.NULL_AD)
                        {
                            this.busClients.TryAdd(srcName.Value, source);
                        }
                    }
                    else
                    {
                        this.logger.Debug(TAG, "Existing external client detected: 0x" + source.ToString("X2") + " Name:\n" + srcName.ToFormattedString(), LoggerType.ProtocolHandling);
                        // A known NAME that now reports NULL_AD has given up its address and is
                        // dropped from the topology.
                        if (source == ProtocolReservedAddresses.NULL_AD)
                        {
                            byte bufferByte;
                            this.busClients.TryRemove(srcName.Value, out bufferByte);
                        }
                        else
                        {
                            this.busClients[srcName.Value] = source;
                        }
                    }
                }
            }
        }

        // On ECU Start and on AddressClaim. Only for own name in busclient list.
        public void CheckAndSetClientAddress()
        {
            using (this.lockObj.Lock())
            {
                this.logger.Debug(TAG, "checkAndSetClientAddress()", LoggerType.ProtocolHandling);

                // If AddressClaim is received - check for address conflicts and change address if required and possible.
                // ISO11783-5 - 4.4.3.3 Rule - Specifies preemptive or "ahead of time" claiming rules on a device basis.

                if (this.name != null)
                {
                    // A conflict exists only if another NAME with a numerically lower value holds
                    // the same non-null address, because the lower NAME keeps the address. For
                    // example, with own NAME 0x20 at 0x80, a NAME 0x10 at 0x80 forces a change,
                    // while a NAME 0x30 at 0x80 does not.
                    if (this.busClients.Any(kvp =>
                        kvp.Value != ProtocolReservedAddresses.NULL_AD &&
                        kvp.Value == this.busClients[this.name.Value] && // Use only if localClient is already in busClients - will be added if addressClaim is sent
                        kvp.Key < this.name.Value)) // address conflict and we have to change our address
                    {
                        // ISO11783-5 4.4.3.3 a)
                        byte newAddress = ProtocolReservedAddresses.NULL_AD;

                        // Without the AAC bit newAddress stays NULL_AD, so the own entry loses its
                        // address.
                        if (this.name.AAC == 1)
                        {
                            // arbitrary address capable
                            bool foundFree = false;
                            // Scans upward from 129 for the first address that no entry holds. For
                            // example, if 0x81 and 0x82 are taken, 131 (0x83) is chosen.
                            newAddress = 129;

                            while (!foundFree)
                            {
                                if (!this.busClients.Values.Contains(newAddress))
                                {
                                    // found free address
                                    foundFree = true;
                                }
                                else
                                {
                                    // increment test address
                                    newAddress++;
                                }
                            }

                            // A scan result outside 129..246 is not used, and the own entry gets
                            // NULL_AD.
                            if (newAddress < 129 || newAddress > 246)
                            {
                                newAddress = ProtocolReservedAddresses.NULL_AD;
                            }
                        }
                        else
                        {
                            // ISO11783-5 4.4.3.3 c) and d)
                            // Already bus checked for address errors - no address possible -> do nothing
                        }

                        // Saving the conflicting address lets callers answer to it through
                        // OldAddress.
                        this.oldAddress = this.busClients[this.name.Value];
                        this.busClients[this.name.Value] = newAddress;
                    }
                }
                // Logged only once the own name is known.
                if (this.name != null)
                {
                    this.logger.Debug(TAG, "Client address: 0x" + this.busClients[this.name.Value].ToString("X2") + " Bus Topo after check: 0x" + string.Join(", 0x", this.busClients.Values.Select(x => x.ToString("X2"))), LoggerType.ProtocolHandling);
                }
            }
        }

        /// <summary>
        /// Returns true when no own NAME is set or no address is duplicated. It returns false only
        /// when another NAME holds the own address.
        /// </summary>
        public bool CheckBusTopoErrors()
        {
            using (this.lockObj.Lock())
            {
                bool checkBusOk = true;
                if (this.name != null)
                {
                    this.logger.Debug(TAG, "checkBusTopoErrors", LoggerType.ProtocolHandling);

                    // Groups the addresses and skips the first of each group, so any remaining
                    // element is a second holder of the same address.
                    checkBusOk = !(
                        from adGrp in (from ad in this.busClients.Values group ad by ad)
                        from ad in adGrp.Skip(1)
                        select ad).Any();
                    // Duplicates among external NAMEs alone are logged but do not fail the check.
                    if (checkBusOk == false)
                    {
                        // Address conflict exists
                        this.logger.Warn(TAG, "Found unresolved address confilcts! 0x" +
                            string.Join(", 0x", from adGrp in (from ad in this.busClients.Values group ad by ad) from ad in adGrp.Skip(1) select ad.ToString("X2")), LoggerType.ProtocolHandling);

                        // ISO11783-5 4.4.3.3 d)
                        checkBusOk =
                            !(from kvp in this.busClients.ToList() where kvp.Key != this.name.Value && kvp.Value == this.busClients[this.name.Value] select kvp).Any();
                    }
                }
                return checkBusOk;
            }
        }

        /// <summary>
        /// Drops every external entry and keeps the own NAME with its current address.
        /// </summary>
        public void ClearBusTopology()
        {
            using (this.lockObj.Lock())
            {
                if (this.name != null)
                {
                    byte tmpAddress = this.busClients[this.name.Value];
                    this.busClients.Clear();
                    this.busClients.TryAdd(this.name.Value, tmpAddress);
                }
            }
        }

        public List<J1939ClientInfo> GetBusClientList()
        {
            using (this.lockObj.Lock())
            {
                // The list is built under the lock, and the own NAME is included in it.
                return (from kvp in this.busClients select new J1939ClientInfo { Address = kvp.Value, Name = new J1939Name(kvp.Key) }).ToList();
            }
        }

        /// <summary>
        /// Sets the baseline so that IsAddressChanged reads false until the own address moves
        /// again.
        /// </summary>
        public void RememberActualAddressAsOldAddress()
        {
            using (this.lockObj.Lock())
            {
                if (this.name != null)
                {
                    this.oldAddress = this.busClients[this.name.Value];
                }
            }
        }

        /// <summary>
        /// Validation happens before the lock is taken. Each call resets the own address to
        /// NULL_AD, so SetInitialAddress or a claim has to assign it again.
        /// </summary>
        public void SetClientInfo(byte initialAddress, J1939Name name)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            using (lockObj.Lock())
            {
                J1939Name previousName = this.name;
                this.initialAddress = initialAddress;
                this.name = new J1939Name(name);

                // When the NAME changes, the entry for the previous NAME is removed so that the
                // old identity does not stay in the topology.
                if (!this.busClients.ContainsKey(name.Value))
                {
                    if (previousName != null && previousName.Value != name.Value)
                    {
                        byte tmpBufferByte;
                        this.busClients.TryRemove(previousName.Value, out tmpBufferByte);
                    }
                    this.busClients.TryAdd(name.Value, ProtocolReservedAddresses.NULL_AD);
                }
                else
                {
                    this.busClients[name.Value] = ProtocolReservedAddresses.NULL_AD;
                }
            }
        }

        public void SetInitialAddress()
        {
            using (this.lockObj.Lock())
            {
                // Acts only while the own address is NULL_AD. oldAddress then becomes NULL_AD, so
                // IsAddressChanged turns true, unless initialAddress itself is NULL_AD.
                if (this.name != null && this.busClients[this.name.Value] == ProtocolReservedAddresses.NULL_AD)
                {
                    this.oldAddress = this.busClients[this.name.Value];
                    this.busClients[this.name.Value] = this.initialAddress;
                }
            }
        }
    }
}
