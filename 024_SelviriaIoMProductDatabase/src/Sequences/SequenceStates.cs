/*
 * Lists the states of the sequences' state machines: each request step is a SEND/WAIT pair, and
 * every sequence loop shown stops on SEQUENCE_FINISHED or SEQUENCE_FINISHED_WITH_ERROR. Each
 * sequence class handles just its own pairs and moves any other state, IDLE included, to the error
 * state.
 */
namespace Selviria.IoM.ProductDatabase.Sequences
{
    public enum SequenceStates
    {
        IDLE = 0,
        SEND_GET_NUMBER_OF_DB = 1,
        WAIT_GET_NUMBER_OF_DB_RESPONSE = 2,
        SEND_GET_DB_INFO = 3,
        WAIT_GET_DB_INFO_RESPONSE = 4,
        SEND_GET_PRODUCT_INFO = 5,
        WAIT_GET_PRODUCT_INFO_RESPONSE = 6,
        SEND_GET_PRODUCT_VALUE = 7,
        WAIT_GET_PRODUCT_VALUE_RESPONSE = 8,
        SEND_GET_ALL_PRODUCT_VALUES = 9,
        WAIT_GET_ALL_PRODUCT_VALUES_RESPONSE = 10,
        SEND_PRODUCT_VALUE = 11,
        WAIT_PRODUCT_VALUE_RESPONSE = 12,
        SEND_DELETE_PRODUCT = 13,
        WAIT_DELETE_PRODUCT_RESPONSE = 14,
        SEND_SET_ACTIVE_PRODUCT_ID = 15,
        WAIT_SET_ACTIVE_PRODUCT_ID_RESPONSE = 16,
        SEQUENCE_FINISHED = 17,
        SEQUENCE_FINISHED_WITH_ERROR = 18
    }
}
