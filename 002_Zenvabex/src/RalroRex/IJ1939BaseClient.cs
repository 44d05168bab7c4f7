using System;

using Zenvabex.API.J1939;
using System.Threading.Tasks;

namespace RalroRex
{
    /// <summary>
    /// Base J1939 client; incoming messages are delivered only through J1939MsgRcv.
    /// </summary>
    public interface IJ1939BaseClient : IDisposable
    {
        /// <summary>
        /// Event sent for every J1939 PGN this client gets.
        /// </summary>
        event EventHandler<J1939Message> J1939MsgRcv;

        /// <summary>
        /// When true, only PGNs registered through RegisterPgnFilter are passed to J1939MsgRcv.
        /// </summary>
        bool IsPgnFilterActivated { get; set; }

        /// <summary>
        /// Switches delivery of received messages on or off.
        /// </summary>
        bool StartReceive { get; set; }

        /// <summary>
        /// Creates a PGN Filter for the given PGN.
        /// </summary>
        /// <param name="pgn"></param>
        void RegisterPgnFilter(ushort pgn);

        /// <summary>
        /// Filters on a PGN and also requires the byte at muxPos to equal muxVal, so several
        /// message kinds sharing one PGN can be told apart.
        /// </summary>
        void RegisterPgnFilter(ushort pgn, byte muxPos, byte muxVal);

        Task SendMessageAsync(J1939Message msg);
    }
}
