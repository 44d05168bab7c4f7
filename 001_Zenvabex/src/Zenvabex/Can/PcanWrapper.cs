/*
 * Exposes the static PCAN-Basic API through the IPcanWrapper instance methods. Each method passes
 * its arguments to the matching PCANBasic call and returns its TPCANStatus unchanged. No status is
 * checked here, so callers must test the result themselves.
 */
namespace Zenvabex.Can
{
    using System.Text;
    using Peak.Can.Basic;

    public class PcanWrapper : IPcanWrapper
    {
        /// <inheritdoc />
        public TPCANStatus FilterMessages(ushort channel, uint fromID, uint toID, TPCANMode mode)
        {
            return PCANBasic.FilterMessages(channel, fromID, toID, mode);
        }

        /// <inheritdoc />
        public TPCANStatus GetErrorText(TPCANStatus error, ushort langId, StringBuilder strMsg)
        {
            // The message text is written into the caller's StringBuilder; only the status is
            // returned.
            return PCANBasic.GetErrorText(error, langId, strMsg);
        }

        /// <inheritdoc />
        public TPCANStatus GetStatus(ushort channel)
        {
            return PCANBasic.GetStatus(channel);
        }

        /// <inheritdoc />
        public TPCANStatus GetValue(ushort channel, TPCANParameter pcanParameter, out uint iBuffer, uint bufferLength)
        {
            // The three GetValue overloads differ only in the buffer: a uint, a StringBuilder or a
            // ulong, each passed through with the caller's bufferLength.
            return PCANBasic.GetValue(channel, pcanParameter, out iBuffer, bufferLength);
        }

        /// <inheritdoc />
        public TPCANStatus GetValue(
            ushort channel,
            TPCANParameter pcanParameter,
            StringBuilder strBuffer,
            uint bufferLength)
        {
            return PCANBasic.GetValue(channel, pcanParameter, strBuffer, bufferLength);
        }

        /// <inheritdoc />
        public TPCANStatus GetValue(
            ushort channel,
            TPCANParameter pcanParameter,
            out ulong iBuffer,
            uint bufferLength)
        {
            return PCANBasic.GetValue(channel, pcanParameter, out iBuffer, bufferLength);
        }

        /// <inheritdoc />
        public TPCANStatus Initialize(ushort channel, TPCANBaudrate baudrate)
        {
            // Opens the channel at the given baud rate; the returned status tells whether it
            // succeeded.
            return PCANBasic.Initialize(channel, baudrate);
        }

        /// <inheritdoc />
        public TPCANStatus Read(ushort channel, out TPCANMsg pcanMsg, out TPCANTimestamp pcanTimestamp)
        {
            // The received message and its timestamp come back through out parameters, next to the
            // status.
            return PCANBasic.Read(channel, out pcanMsg, out pcanTimestamp);
        }

        /// <inheritdoc />
        public TPCANStatus Reset(ushort channel)
        {
            return PCANBasic.Reset(channel);
        }

        /// <inheritdoc />
        public TPCANStatus SetValue(ushort channel, TPCANParameter pcanParameter, ref uint iBuffer, uint bufferLength)
        {
            // The value is passed by reference, as the library signature requires, and
            // bufferLength is passed through as given.
            return PCANBasic.SetValue(channel, pcanParameter, ref iBuffer, bufferLength);
        }

        /// <inheritdoc />
        public TPCANStatus SetValue(
            ushort channel,
            TPCANParameter pcanParameter,
            string stringBuffer,
            uint bufferLength)
        {
            return PCANBasic.SetValue(channel, pcanParameter, stringBuffer, bufferLength);
        }

        /// <inheritdoc />
        public TPCANStatus SetValue(
            ushort channel,
            TPCANParameter pcanParameter,
            ref ulong iBuffer,
            uint bufferLength)
        {
            return PCANBasic.SetValue(channel, pcanParameter, ref iBuffer, bufferLength);
        }

        /// <inheritdoc />
        public TPCANStatus Uninitialize(ushort channel)
        {
            return PCANBasic.Uninitialize(channel);
        }

        /// <inheritdoc />
        public TPCANStatus Write(ushort channel, ref TPCANMsg pcanMsg)
        {
            // The message is passed by reference to the library; the returned status reports
            // whether the write succeeded.
            return PCANBasic.Write(channel, ref pcanMsg);
        }
    }
}
