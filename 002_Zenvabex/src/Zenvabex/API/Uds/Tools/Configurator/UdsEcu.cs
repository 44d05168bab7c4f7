using System;
using System.Collections.Generic;

namespace Zenvabex.API.Uds.Tools.Configurator
{
    /// <summary>
    /// Identifies one control unit by address, application software version and type. These three
    /// fields are the equality key used in sets and dictionaries.
    /// </summary>
    public class UdsEcu : IComparable<UdsEcu>, IEqualityComparer<UdsEcu>
    {
        /// <summary>
        /// Both string arguments are stored as given, and the hash code calls GetHashCode on them,
        /// so callers should pass non-null values.
        /// </summary>
        public UdsEcu(byte address, string appSwVersion, string ecuType) : this()
        {
            Address       = address;
            AppSwVersion  = appSwVersion;
            EcuType       = ecuType;
        }

        /// <summary>
        /// Copies the three key fields, so the new instance is equal to the source and gets the
        /// same hash code.
        /// </summary>
        public UdsEcu(UdsEcu udsEcu) : this()
        {
            Address       = udsEcu.Address;
            AppSwVersion  = udsEcu.AppSwVersion;
            EcuType       = udsEcu.EcuType;
        }

        /// <summary>
        /// Starts every instance with empty strings rather than null, so that GetHashCode can be
        /// called on them.
        /// </summary>
        private UdsEcu()
        {
            Address = 0;
            AppSwVersion = string.Empty;
            EcuType = string.Empty;
        }

        public byte Address { get; set; }

        public string AppSwVersion { get; set; }

        public string EcuType { get; set; }

        /// <summary>
        /// Compares the current instance with another object of the same type and
        /// returns an integer that indicates whether the current instance precedes, follows, 
        /// or occurs in the same position in the sort order as the other object. 
        /// </summary>
        public int CompareTo(UdsEcu other)
        {
            // Returns 0 only when type, version and address all match. Equals depends on that
            // zero.
            int res = string.CompareOrdinal(EcuType, other.EcuType);
            if (res == 0)
            {
                res = string.CompareOrdinal(AppSwVersion, other.AppSwVersion);
            }
            if (res == 0)
            {
                res = Address - other.Address;
            }
            return res;
        }

        /// <summary>
        /// Two UdsEcu are equal if the EcuType, the SwVersion and the Address are the same
        /// </summary>
        public override bool Equals(object obj)
        {
            // Comparing GetType means an instance of a derived type never equals a base instance,
            // even when the key fields match.
            if (obj.GetType() != GetType()) { return false; }
            return CompareTo((UdsEcu)obj) == 0;
        }

        /// <summary>
        /// Two UdsEcu are equal if the EcuType, the SwVersion and the Address are the same
        /// </summary>
        public bool Equals(UdsEcu x, UdsEcu y)
        {
            return x.Equals(y);
        }

        /// <summary>
        /// Two UdsEcu are equal if the EcuType, the SwVersion and the Address are the same
        /// </summary>
        public int GetHashCode(UdsEcu obj)
        {
            // Sums the hashes of the same three fields that Equals compares, so equal instances
            // always hash alike.
            return obj.Address.GetHashCode() + obj.EcuType.GetHashCode() + obj.AppSwVersion.GetHashCode();
        }

        /// <summary>
        /// Two UdsEcu are equal if the EcuType, the SwVersion and the Address are the same
        /// </summary>
        public override int GetHashCode()
        {
            return GetHashCode(this);
        }

        public override string ToString()
        {
            // Address 10 prints as <0x0A>, and the other fields are wrapped in angle brackets.
            return "<" + EcuType + "> <" + AppSwVersion + "> <0x" + Address.ToString("X2") + ">";
        }
    }
}
