using System;
using System.Threading.Tasks;
using Zenvabex.API.J1939;

namespace Zenvabex.API.ISO15765overJ1939
{
    /// <summary>
    /// ISO15765 over J1939 provides segmentation and reassambling 
    /// above the normal J1939 layer.
    /// It allows to transmit up to 1785 bytes of data.
    /// </summary>
    public interface IIsoTpOverJ1939 : IDisposable
    {
        /// <summary>
        /// Is raised if a fragment on J1939 bus was received.
        /// </summary>
        event EventHandler<J1939Message> J1939MsgRcv;

        /// <summary>
        /// Is raised if a fragment with wrong sequence number was received.
        /// </summary>
        event EventHandler<DataReceivedFromClientEventArgs> SequenceNumberWrong;

        /// <summary>
        /// Is raised when the first frame of a multi frame message
        /// was received.
        /// </summary>
        event EventHandler<DataReceivedFromClientEventArgs> FirstFrameReceived;

        /// <summary>
        /// Is raised when a receiving timeout occurs
        /// </summary>
        event EventHandler<DataReceivedFromClientEventArgs> ReceiveTimeout;

        /// <summary>
        /// Is used to send a J1939 message.
        /// </summary>
        /// <param name="message">The J1939 message information.</param>
        Task<SendStatus> SendMessageAsync(J1939Message message);
    }
}
