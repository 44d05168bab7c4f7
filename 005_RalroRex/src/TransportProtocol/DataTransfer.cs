namespace RalroRex.TransportProtocol
{
  /// <summary>
  /// <para>J1939-21 Data Transfer</para>
  /// </summary>
  public static class DataTransfer
  {
    /// <summary>
    /// J1939-21 data transfer parameter group number.
    /// </summary>
    public const ushort PGN = 60160;

    /// <summary>
    /// J1939-21 data transfer priority.
    /// </summary>
    public const byte PRIORITY = 7;
  }
}
