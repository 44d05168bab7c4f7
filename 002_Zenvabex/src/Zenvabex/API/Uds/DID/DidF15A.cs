/*
 * Holds the fingerprint record for identifier 0xF15A: a state byte, a programming date, a tester
 * name as raw bytes and a 64-bit tester serial number.
 */
using System;
using System.Collections.Generic;


namespace Zenvabex.API.Uds.DID
{
    public class DidF15A : IDiagnosticIdentifier
    {
        public DidF15A()
        {
            TesterName = new List<byte>();
        }

        public const ushort DATA_IDENTIFIER = 0xF15A;
        private const string UID = "Fingerprint";

        /// <summary>
        /// DID 0xF15A
        /// </summary>
        public ushort DID
        {
            get
            {
                return DATA_IDENTIFIER;
            }
        }

        public byte FingerprintState { get; set; }

        public DateTime ProgrammingDate { get; set; }

        /// <summary>
        /// Only the list reference is fixed. Callers fill the list by adding bytes, and it starts
        /// empty.
        /// </summary>
        public List<byte> TesterName { get; private set; }

        public UInt64 TesterSerialNumber { get; set; }

        public string Uid
        {
            get
            {
                return UID;
            }
            // Setting Uid has no effect, because the getter always returns the constant.
            set
            { }
        }
    }
}
