/*
 * Constants and enums for J1939-21 connection management: the PGN and priority these frames are
 * sent with, the kinds of control byte, and the abort reasons, each of which carries readable text
 * in a Description attribute.
 */
using System.ComponentModel;

using ValreZo;

namespace RalroRex.TransportProtocol
{
  /// <summary>
  /// <para>J1939-21 Connection Management.</para>
  /// </summary>
  public static class ConnectionManagement
  {
    /// <summary>
    /// J1939-21 connection management message parameter group number.
    /// </summary>
    public const ushort PGN = 60416;

    /// <summary>
    /// J1939-21 connection management message priority.
    /// </summary>
    public const byte PRIORITY = 7;

    /// <summary>
    /// Kinds of connection management frame; each message class reports one of these through its
    /// ControlByte override, for example END_OF_MESSAGE_ACKNOWLEDGE for the acknowledgement.
    /// </summary>
    public enum ControlByte : byte
    {
      REQUEST_TO_SEND = 16,
      CLEAR_TO_SEND = 17,
      END_OF_MESSAGE_ACKNOWLEDGE = 19,
      BROADCAST_ANNOUNCE_MESSAGE = 32,
      CONNECTION_ABORT = 255
    }

    /// <summary>
    /// Reason codes carried by a CONNECTION_ABORT; values 1 to 9 run consecutively, and their text
    /// can be read from the Description attribute.
    /// </summary>
    public enum ConnectionAbortReason : byte
    {
      [Description("Already in one or more connection-managed sessions and cannot support another")]
      TOO_MANY_CONNECTIONS = 1,
      
      [Description("System resources were needed for another task so this connection managed session was terminated")]
      INSUFFICIENT_RESOURCES = 2,

      [Description("A timeout occurred and this is the connection abort to close the session")]
      TIMEOUT = 3,

      [Description("CTS messages received when data transfer is in progress")]
      UNEXPECTED_CTS = 4,

      [Description("Maximum retransmit request limit reached")]
      RETRANSMIT_REQUEST_LIMIT_REACHED = 5,

      [Description("Unexpected data transfer packet")]
      UNEXPECTED_DATA_TRANSFER_PACKET = 6,

      [Description("Bad sequence number (and software is not able to recover)")]
      BAD_SEQUENCE_NUMBER = 7,

      [Description("Duplicate sequence number (and software is not able to recover)")]
      DUPLICATE_SEQUENCE_NUMBER = 8,

      [Description("“Total message size” is greater than 1 785 byte")]
      MESSAGE_TOO_LARGE = 9,

      /// <summary>
      /// byte.MaxValue - 5 evaluates to 250, which is the code named in the description.
      /// </summary>
      [Description("If a Connection Abort reason is identified that is not listed in the table use code 250")]
      OTHER = byte.MaxValue - 5,
    }
  }
}
