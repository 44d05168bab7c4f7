using System;

namespace Zenvabex.API.Can
{
    /// <summary>
    /// Wrapper for a standard (non j1939) CAN message.
    /// </summary>
    public class CanMessage
    {
        /// <summary>
        /// Initialize the can message with default values.
        /// </summary>
        public CanMessage()
        {
            // Defaults describe an extended 29-bit frame with an eight-byte zeroed payload and a
            // padding flag set.
            Identifier = 0;

            Is29BitIdentifier = true;
            IsDataPadded = true;

            Data = new byte[8];

            Timestamp = TimeSpan.FromMilliseconds(0);
        }

        /// <summary>
        /// Initialize the can message as a copy of the given one.
        /// </summary>
        public CanMessage(CanMessage canMessage)
        {
            // The source message must exist; its Data must also be non-null or the copy below
            // throws.
            if(canMessage == null)
                throw new ArgumentNullException(nameof(canMessage));

            Identifier = canMessage.Identifier;

            Is29BitIdentifier = canMessage.Is29BitIdentifier;
            IsDataPadded = canMessage.IsDataPadded;

            // we have to destroy the reference on the data array
            Data = new byte[canMessage.Data.Length];
            // Copies bytes into a fresh array so the two messages never share a payload buffer.
            Buffer.BlockCopy(canMessage.Data, 0, Data, 0, canMessage.Data.Length);

            Timestamp = canMessage.Timestamp;
        }

        public byte[] Data { get; set; }

        public uint Identifier { get; set; }

        public bool Is29BitIdentifier { get; set; }

        public bool IsDataPadded { get; set; }

        /// <summary>
        /// Holds the timestamp from the CAN message. Is only filled during reception.
        /// </summary>
        public TimeSpan Timestamp { get; set; }

        public override string ToString()
        {
            string data = String.Empty;


            // Identifier is shown as eight hex digits, e.g. 0x18DA00F1 prints as "ID: 0x18DA00F1".
            data = data + "ID: 0x" + this.Identifier.ToString("X8") + "\n";
            data = data + "Is29BitIdentifier: " + this.Is29BitIdentifier.ToString() + "\n";
            data = data + "IsDataPadded: " + this.IsDataPadded.ToString() + "\n";
            
            data += "Data: ";
            foreach (byte b in this.Data)
            {
                data = data + b.ToString("X2") + " ";
            }

            data = data + "\nTimestamp: " + this.Timestamp.ToString();

            return data;
        }
    }
}
