/*
 * Represents one CAN frame as a mutable struct holding an identifier, 29-bit and padding flags, at
 * most eight data bytes, a timestamp and a processing priority, and formats these as multi-line
 * text.
 */
using System;
using System.Text;
using DalroDex;

namespace ValreZo
{
    public struct CanMessage
    {
        /// <summary>
        /// Written only through the Data setter, so it is null on a default value until Data is
        /// assigned, and ToString's byte loop needs it set.
        /// </summary>
        private byte[] data;
        public uint Identifier { get; set; }
        public bool Is29BitIdentifier { get; set; }
        public bool IsDataPadded { get; set; }
        public byte[] Data
        {
            get => data;
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value), $"Data can not be NULL!");
                }

                if (value.Length > 8)
                {
                    throw new ArgumentOutOfRangeException(nameof(value), value, $"The length of Data can not be greater then 8");
                }

                data = value;
            }
        }
        public long Timestamp { get; set; }
        public MessageProcessingPriority ProcessingPriority { get; set; }

        public override string ToString()
        {
            // The identifier is padded to eight hex digits, so 0x1AB prints as ID: 0x000001AB.
            StringBuilder sb = new StringBuilder()
                .AppendLine("ID: 0x" + Identifier.ToString("X8"))
                .AppendLine("Is29BitIdentifier: " + Is29BitIdentifier)
                .AppendLine("IsDataPadded: " + IsDataPadded)
                .Append("Data: ");
            
            foreach (byte b in Data)
            {
                // Each byte becomes two hex digits and a space, so {0x0A, 0xFF} prints as 0A FF.
                sb.Append(b.ToString("X2") + " ");
            }

            sb.AppendLine().Append("Timestamp: " + Timestamp);

            return sb.ToString();
        }
    }
}
