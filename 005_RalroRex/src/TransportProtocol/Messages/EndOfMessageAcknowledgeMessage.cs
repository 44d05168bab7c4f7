/*
 * Connection management acknowledgement that reports the total message length and packet count;
 * setting the length recomputes the packet count, while Read takes both values straight from the
 * received bytes.
 */
namespace RalroRex.TransportProtocol.Messages
{
  public class EndOfMessageAcknowledgeMessage : ConnectionManagementMessage
  {
    private ushort totalMessageLength;

    public override ConnectionManagement.ControlByte ControlByte => 
      ConnectionManagement.ControlByte.END_OF_MESSAGE_ACKNOWLEDGE;

    /// <summary>
    /// Total Message Length
    /// </summary>
    public ushort TotalMessageLength
    {
      get
      {
        return totalMessageLength;
      }
      set
      {
        totalMessageLength = value;
        
        TotalNumberOfPackets = TotalNumberOfPacketsFromMessageLength(value);
      }
    }

    public byte TotalNumberOfPackets { get; set; }

    public EndOfMessageAcknowledgeMessage()
      : base() { }

    public EndOfMessageAcknowledgeMessage(byte sourceAddress, byte destinationAddress, ushort messagePgn, ushort totalMessageLength)
      : base(sourceAddress, destinationAddress, messagePgn)
    {
      TotalMessageLength = totalMessageLength;
    }

    public override J1939Message ToJ1939Message()
    {
      // The length is sent low byte first, followed by the packet count and 0xFF in the fourth
      // byte.
      return ToJ1939Message(
        (byte)(TotalMessageLength & 0xFF),
        (byte)((TotalMessageLength >> 8) & 0xFF),
        TotalNumberOfPackets,
        (byte)0xFF);
    }

    protected override void Read(byte byte1, byte byte2, byte byte3, byte byte4)
    {
      // Rebuilds the length from its low and high bytes, so 0x14, 0x00 gives 20; byte 3 then
      // overrides the packet count the setter just computed.
      TotalMessageLength = (ushort)(byte1 | (byte2 << 8));

      TotalNumberOfPackets = byte3;
    }
  }
}
