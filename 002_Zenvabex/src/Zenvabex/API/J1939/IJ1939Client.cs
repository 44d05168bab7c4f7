using System;
using System.Threading.Tasks;

namespace Zenvabex.API.J1939
{
    /// <summary>
    /// A J1939 client initialized with your address information you can start using J1939.
    /// </summary>
    public interface IJ1939Client: IDisposable
	{
		/// <summary>
		/// Is raised when a J1939 message is received.
		/// </summary>
		event EventHandler<J1939MessageRcvEventArgs> J1939MsgRcv;
        
        /// <summary>
        /// Deletes all the registered connections, without disposing the client.
        /// In some consortium guide lines this is a JobEnd command.
        /// </summary>
        void DeleteAllConnections();

        /// <summary>
        /// Sends the given J1939 message to the broadcast address.
        /// </summary>
        /// <param name="msg">A J1939 message.</param>
        Task<RalroRex.J1939MessageSentResult> SendMessageAsync(J1939Message msg);
    }
}
