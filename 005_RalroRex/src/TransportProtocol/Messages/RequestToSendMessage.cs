namespace RalroRex.TransportProtocol.Messages
{
  public class RequestToSendMessage : ConnectionManagementMessage
  {
    private ushort totalMessageLength;

    public override ConnectionManagement.ControlByte ControlByte => 
      ConnectionManagement.ControlByte.REQUEST_TO_SEND;

    /// <summary>
    /// The length of the message in bytes. This must be greater than 8 bytes and not greater than 1 785 bytes.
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
        
        // Setting the length also recalculates the packet count; any packet count set earlier is
        // overwritten.
        TotalNumberOfPackets = TotalNumberOfPacketsFromMessageLength(value);
      }
    }

    public byte TotalNumberOfPackets { get; set; }

    /// <summary>
    /// The number of packets that can be sent before a CTS is required
    /// </summary>
    public byte NumberOfPacketsBeforeClearToSend { get; set; } = 0xFF;

    public RequestToSendMessage()
      : base() { }

    public RequestToSendMessage(byte sourceAddress, byte destinationAddress, ushort messagePgn, ushort totalMessageLength, byte numberOfPacketsBeforeClearToSend)
      : base(sourceAddress, destinationAddress, messagePgn)
    {
      TotalMessageLength = totalMessageLength;
      NumberOfPacketsBeforeClearToSend = numberOfPacketsBeforeClearToSend;
    }

    public override J1939Message ToJ1939Message()
    {
      // The length goes out low byte first, then the packet count, then the number of packets
      // allowed before a clear to send.
      return ToJ1939Message(
        (byte)(TotalMessageLength & 0xFF), 
        (byte)((TotalMessageLength >> 8) & 0xFF), 
        TotalNumberOfPackets, 
        NumberOfPacketsBeforeClearToSend);
    }

    protected override void Read(byte byte1, byte byte2, byte byte3, byte byte4)
    {
      // The received packet count is assigned after the length, so the value on the wire wins over
      // the calculated one.
      TotalMessageLength = (ushort)(byte1 | (byte2 << 8));

      TotalNumberOfPackets = byte3;

      NumberOfPacketsBeforeClearToSend = byte4;
    }
  }
}
