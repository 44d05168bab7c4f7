/*
 * Holds the two addresses the J1939 protocol reserves: global, and null.
 */
using Zenvabex.API.J1939;


namespace RalroRex
{
    public static class ProtocolReservedAddresses
    {
        public const byte GLOBAL_AD = 0xFF;

        public const byte NULL_AD = 0xFE;
    }
}
