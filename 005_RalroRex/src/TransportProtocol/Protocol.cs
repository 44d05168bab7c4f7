/*
 * Limits and defaults for J1939-21 transport: a frame holds 8 data bytes, a packet 7 payload
 * bytes, and 255 packets give 255 * 7 = 1785 bytes.
 */
namespace RalroRex.TransportProtocol
{
  public static class Protocol
  {
    public const byte UNLIMITED_PACKETS_SEND_BEFORE_CTS = 0xFF;
    public const byte FIRST_PACKET_SEQUENCE_NUMBER = 1;

    public const byte DATATRANSFER_PACKET_FILL = 0xFF;

    public const int MAX_DATA_LENGTH_SINGLE_MESSAGE = 8;
    public const int MAX_DATA_LENGTH_PACKETIZED_MESSAGE = 7;

    public const byte MAX_LARGE_MESSAGE_PACKETS = 255;
    public const int MAX_DATA_LENGTH_LARGE_MESSAGE = 1785;
  }
}
