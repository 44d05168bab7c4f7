/*
 * Defines the first-byte type codes that the message builders write and the sequences match
 * replies against. Each request code is odd and its reply, where one is defined, is the next even
 * code; an ACKNOWLEDGEMENT names the request it answers in its second byte, as the write sequences
 * read it.
 */
namespace Selviria.IoM.ProductDatabase.Messages
{
    public static class MessageTypes
    {
        public const byte GET_NUMBER_OF_DB = 0x01;
        public const byte GET_NUMBER_OF_DB_RESPONSE = 0x02;
        public const byte GET_DB_INFO = 0x03;
        public const byte GET_DB_INFO_RESPONSE = 0x04;
        public const byte GET_PRODUCT_INFO = 0x05;
        public const byte GET_PRODUCT_INFO_RESPONSE = 0x06;
        public const byte GET_PRODUCT_VALUE = 0x07;
        public const byte GET_ALL_PRODUCT_VALUES = 0x08;
        public const byte PRODUCT_VALUE = 0x09;
        public const byte DELETE_PRODUCT = 0x0B;
        public const byte SET_ACTIVE_PRODUCT_ID = 0x0C;
        public const byte ACKNOWLEDGEMENT = 0xFE;
        public const byte STATUS = 0xFF;
        
    }
}
