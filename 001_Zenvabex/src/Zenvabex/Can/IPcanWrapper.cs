namespace Zenvabex.Can
{
    using System.Text;
    using Peak.Can.Basic;

    /// <summary>
    /// The PCAN-Basic calls the PCAN driver makes, as an instance so a test or another adapter can
    /// replace them.
    /// </summary>
    public interface IPcanWrapper
    {
        /// <summary>
        /// The driver passes the range a value/mask filter spans. The mode says whether the bounds
        /// are 11-bit or 29-bit identifiers.
        /// </summary>
        TPCANStatus FilterMessages(ushort channel, uint fromID, uint toID, TPCANMode mode);

        /// <summary>
        /// The driver hands in a StringBuilder with capacity 256 to receive the text.
        /// </summary>
        TPCANStatus GetErrorText(TPCANStatus error, ushort langId, StringBuilder strMsg);

        TPCANStatus GetStatus(ushort channel);

        TPCANStatus GetValue(ushort channel, TPCANParameter pcanParameter, out uint iBuffer, uint bufferLength);

        TPCANStatus GetValue(ushort channel, TPCANParameter pcanParameter, StringBuilder strBuffer, uint bufferLength);

        TPCANStatus GetValue(ushort channel, TPCANParameter pcanParameter, out ulong iBuffer, uint bufferLength);

        TPCANStatus Initialize(ushort channel, TPCANBaudrate baudrate);

        /// <summary>
        /// The driver's reader takes PCAN_ERROR_QRCVEMPTY from this call to mean no frame is
        /// waiting, not a failure.
        /// </summary>
        TPCANStatus Read(ushort channel, out TPCANMsg pcanMsg, out TPCANTimestamp pcanTimestamp);

        TPCANStatus Reset(ushort channel);

        TPCANStatus SetValue(ushort channel, TPCANParameter pcanParameter, ref uint iBuffer, uint bufferLength);

        TPCANStatus SetValue(ushort channel, TPCANParameter pcanParameter, string stringBuffer, uint bufferLength);

        TPCANStatus SetValue(ushort channel, TPCANParameter pcanParameter, ref ulong iBuffer, uint bufferLength);

        TPCANStatus Uninitialize(ushort channel);

        TPCANStatus Write(ushort channel, ref TPCANMsg pcanMsg);
    }
}
