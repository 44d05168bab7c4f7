/*
 * Holds the PGN and priority for transport-protocol data packets, the counterpart of
 * ConnectionManagement.
 */
namespace RalroRex.TransportProtocol
{
    public static class DataTransfer
    {
        public const ushort PGN = 60160;
        public const byte PRIORITY = 7;
    }
}
