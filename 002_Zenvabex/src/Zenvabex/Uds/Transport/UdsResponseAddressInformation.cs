/*
 * Identifies an expected UDS response by its J1939 addressing plus response service id, with value
 * equality so instances can be matched or used as hashed keys. It can be built from a received
 * message, from explicit fields, or from a request by swapping source and destination and adding
 * 0x40 to the service. Equality and hashing use only ServiceId and AddressInformation.
 */
using Zenvabex.API.J1939;
using Zenvabex.API.Uds.Transport;
using Zenvabex.ISO15765overJ1939;
using System;
using System.Collections.Generic;

namespace Zenvabex.Uds.Transport
{
    public class UdsResponseAddressInformation : IEqualityComparer<UdsResponseAddressInformation>, IEquatable<UdsResponseAddressInformation>
    {
        public UdsResponseAddressInformation(J1939Message j1939Message)
        {
            AddressInformation = new J1939AddressInformation(j1939Message);
            // Takes the service id from the first payload byte, so the message must carry at least
            // one data byte.
            ServiceId = j1939Message.Data[0];
        }

        public UdsResponseAddressInformation(byte src, byte dest, ushort pgn, byte serviceId)
        {
            AddressInformation = new J1939AddressInformation(src, dest, pgn);
            ServiceId = serviceId;
        }

        public UdsResponseAddressInformation(UdsRequestInformation udsRequestInfo)
        {
            // The response travels back, so the request's destination becomes the source and its
            // source the destination.
            AddressInformation = new J1939AddressInformation(udsRequestInfo.Dest, udsRequestInfo.Src, (ushort)udsRequestInfo.Pgn);
            // A positive UDS response echoes the request service plus 0x40, e.g. request 0x22
            // gives 0x62.
            ServiceId = (byte)(udsRequestInfo.Service + 0x40);
        }

        public J1939AddressInformation AddressInformation { get; private set; }
        public byte ServiceId { get; private set; }

        public static bool operator !=(UdsResponseAddressInformation a, UdsResponseAddressInformation b)
        {
            // Uses ReferenceEquals rather than == so the null checks don't call this operator
            // again.
            if ((ReferenceEquals(a, null) && !ReferenceEquals(b, null)) || (!ReferenceEquals(a, null) && ReferenceEquals(b, null)))
                return true;
            if (ReferenceEquals(a, null) && ReferenceEquals(b, null))
                return false;

            return a.ServiceId != b.ServiceId || a.AddressInformation != b.AddressInformation;
        }

        public static bool operator ==(UdsResponseAddressInformation a, UdsResponseAddressInformation b)
        {
            if ((ReferenceEquals(a, null) && !ReferenceEquals(b, null)) || (!ReferenceEquals(a, null) && ReferenceEquals(b, null)))
                return false;
            if (ReferenceEquals(a, null) && ReferenceEquals(b, null))
                return true;

            return a.ServiceId == b.ServiceId && a.AddressInformation == b.AddressInformation;
        }

        public bool Equals(UdsResponseAddressInformation x, UdsResponseAddressInformation y)
        {
            return x == y;
        }

        public bool Equals(UdsResponseAddressInformation other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            // A non-matching type becomes null, which compares unequal because this is never null.
            return this.Equals(obj as UdsResponseAddressInformation);
        }

        public int GetHashCode(UdsResponseAddressInformation obj)
        {
            return obj.GetHashCode();
        }

        public override int GetHashCode()
        {
            // Hashes the same two fields that == compares, so equal keys hash alike when
            // AddressInformation's hash agrees with its equality.
            return ServiceId.GetHashCode() ^ AddressInformation.GetHashCode();
        }
    }
}
