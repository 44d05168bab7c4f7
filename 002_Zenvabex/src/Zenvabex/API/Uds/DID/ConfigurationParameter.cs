/*
 * Holds a raw data identifier record: a 16-bit DID, a text Uid and a byte list. Parse fills the
 * list from a received payload, and GetData hands it back as a new array. The copy constructor
 * builds a separate byte list, so an original and its copy can be changed without affecting each
 * other.
 */
using System;
using System.Collections.Generic;


namespace Zenvabex.API.Uds.DID
{
    [Serializable]
    public class ConfigurationParameter : IDiagnosticIdentifier
    {
        public ConfigurationParameter(ushort did, string uid)
        {
            this.DID = did;
            this.Uid = uid;
            Values = new List<byte>();
        }

        public ConfigurationParameter(ushort did)
        {
            this.DID = did;
            Values = new List<byte>();
            // This constructor leaves Uid as an empty string rather than null.
            this.Uid = string.Empty;
        }

        /// <summary>
        /// Copy c-tor.
        /// </summary>
        public ConfigurationParameter(ConfigurationParameter par)
        {
            // A new list is filled from the source's values, so later edits to one instance's
            // Values do not reach the other.
            this.Values = new List<byte>(par.Values);
            this.Uid = par.Uid;
            this.DID = par.DID;
        }

        /// <summary>
        /// The data identifier
        /// </summary>
        public ushort DID { get; set; }

        public string Uid { get; set; }

        /// <summary>
        /// DID values
        /// </summary>
        public List<byte> Values { get; private set; }

        /// <summary>
        /// Get response data
        /// </summary>
        public byte[] GetData()
        {
            // ToArray returns a new array, so callers may change the result without touching
            // Values.
            return Values.ToArray();
        }

        /// <summary>
        /// Get Did
        /// </summary>
        public ushort GetDID()
        {
            return DID;
        }

        /// <summary>
        /// Get Uid
        /// </summary>
        public string GetUid()
        {
            return Uid;
        }

        /// <summary>
        /// Parser.
        /// </summary>
        public bool Parse(byte[] data)
        {
            if (data == null)
            {
                throw new System.ArgumentNullException("data");
            }

            // Parse replaces the contents rather than appending. For example, Parse([1,2])
            // followed by Parse([3]) leaves only [3]. A null array throws before anything is
            // cleared. Any non-null array, even an empty one, returns true.
            Values.Clear();
            Values.AddRange(data);

            return true;
        }
    }
}
