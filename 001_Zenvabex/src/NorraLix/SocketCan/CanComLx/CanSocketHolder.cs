/*
 * Wraps a native CAN socket handle together with the managed Socket built on it, so a caller can
 * install filters and bind to an adapter before getting the Socket. Any failure in Apply or Bind
 * closes the holder, and after that every further call to either throws InvalidOperationException.
 */
using System;
using System.Net.Sockets;
using Zenvabex.Can.Filters;

namespace NorraLix.SocketCan.CanComLx
{
    public sealed class CanSocketHolder
    {
        private readonly IntPtr handle;

        private readonly Socket socket;

        /// <summary>
        /// Set once by Close, which makes Close idempotent and guards Apply and Bind.
        /// </summary>
        private bool closed = false;

        public CanSocketHolder(IntPtr handle, Socket socket)
        {
            this.handle = handle;
            this.socket = socket;
        }

        public void Apply(IFilterConfigurationCollection filters)
        {
            if (closed) throw new InvalidOperationException("Socket has already been closed");
            try
            {
                // An empty collection installs nothing and leaves the socket open.
                if (filters.Count > 0)
                {
                    NativeMethods.EnableCanFilter(handle, filters);
                }
            }
            catch
            {
                Close();
                throw;
            }
        }

        public Socket Bind(string adapterName)
        {
            if (closed) throw new InvalidOperationException("Socket has already been closed");
            try
            {
                NativeMethods.Bind(handle, adapterName);
            }
            catch
            {
                Close();
                throw;
            }
            return socket;
        }

        public void Close()
        {
            if (closed) return;
            closed = true;
            socket.Close();
            socket.Dispose();
        }
    }
}
