/*
 * Builds and parses J1939-21 data transfer packets, each made of a sequence number byte plus seven
 * payload bytes. PacketFromBuffer cuts one packet out of a whole large message, the constructor
 * pads that slice with the fill byte, and ToJ1939Message puts the sequence number in front to form
 * an eight-byte frame on the data transfer PGN. Read parses such a frame back.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalroRex.TransportProtocol.Messages
{
  /// <summary>
  /// <para>Represents a J1939-21 Data Transfer Message.</para>
  /// <para>The data always holds a full packet; bytes not covered by the given data keep the fill value.</para>
  /// </summary>
  public class DataTransferMessage : ITypedMessage
  {
    public byte SourceAddress { get; set; }

    public byte DestinationAddress { get; set; }

    public byte SequenceNumber { get; set; }

    /// <summary>
    /// Message Data
    /// </summary>
    public byte[] Data { get; }

    public static DataTransferMessage PacketFromBuffer(byte sourceAddress, byte destinationAddress, byte packetSequenceNumber, byte[] data)
    {
      // Sequence numbers start at 1, so packet 3 begins at offset (3 - 1) * 7 = 14.
      int offset = (packetSequenceNumber - 1) * Protocol.MAX_DATA_LENGTH_PACKETIZED_MESSAGE;

      // The last packet may be short: for a 20-byte message, packet 3 takes Min(20 - 14, 7) = 6
      // bytes, and the constructor pads the seventh.
      int messageLength = Math.Min(data.Length - offset, Protocol.MAX_DATA_LENGTH_PACKETIZED_MESSAGE);

      byte[] outputData = new byte[messageLength];

      Array.Copy(data, offset, outputData, 0, messageLength);

      return new DataTransferMessage(sourceAddress, destinationAddress, packetSequenceNumber, outputData);
    }

    public DataTransferMessage()
      : this(0,0,Protocol.FIRST_PACKET_SEQUENCE_NUMBER, Array.Empty<byte>()) { }

    public DataTransferMessage(byte sourceAddress, byte destinationAddress, byte sequenceNumber, byte[] data)
    {
      SourceAddress = sourceAddress;
      DestinationAddress = destinationAddress;
      SequenceNumber = sequenceNumber;

      // Data is always seven bytes and is pre-filled, so a shorter payload leaves fill bytes at
      // the end, while longer input is cut to seven.
      Data = new byte[Protocol.MAX_DATA_LENGTH_PACKETIZED_MESSAGE];
      FillPacket();
      if (data.Length != 0)
      {
        Array.Copy(data, Data, Math.Min(data.Length, Protocol.MAX_DATA_LENGTH_PACKETIZED_MESSAGE));
      }
    }

    public void Read(IReadOnlyList<byte> data)
    {
      if (data.Count == 0)
      {
        return;
      }

      SequenceNumber = data[0];

      // Byte 0 is the sequence number; up to seven following bytes overwrite Data, so a short
      // frame leaves the earlier contents in the remaining positions.
      int length = Math.Min(data.Count - 1, Data.Length);
      if (length > 0)
      {
        Array.Copy(data.ToArray(), 1, Data, 0, length);
      }
    }

    public J1939Message ToJ1939Message()
    {
      var data = new byte[8];
      data[0] = SequenceNumber;
      Array.Copy(Data, 0, data, 1, Data.Length);

      return new J1939Message()
      {
        Pgn = DataTransfer.PGN,
        Prio = DataTransfer.PRIORITY,
        Data = data,
        Src = SourceAddress,
        Dest = DestinationAddress,
        Timestamp = DateTime.Now.Ticks,
        ProcessingPriority = DalroDex.MessageProcessingPriority.LowPriority
      };
    }

    private void FillPacket()
    {
      for (int i = 0; i < Data.Length; i++)
      {
        Data[i] = Protocol.DATATRANSFER_PACKET_FILL;
      }
    }
  }
}
