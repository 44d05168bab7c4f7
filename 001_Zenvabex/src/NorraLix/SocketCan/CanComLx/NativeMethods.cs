using System;
using System.Linq;
using System.Runtime.InteropServices;
using Zenvabex.Can.Filters;

namespace NorraLix.SocketCan
{
    /// <summary>
    /// The libc calls for raw CAN sockets (in the parent namespace, so it does not clash with the
    /// Windows NativeMethods where both namespaces are imported): PF_CAN / CAN_RAW. A failing call throws with the errno
    /// text, e.g. when the kernel has no CAN support or the interface does not exist.
    /// </summary>
    internal static class NativeMethods
    {
        private const int PF_CAN = 29;
        private const int SOCK_RAW = 3;
        private const int CAN_RAW = 1;
        private const int SOL_CAN_RAW = 101;
        private const int CAN_RAW_FILTER = 1;
        private const int CAN_RAW_FD_FRAMES = 5;
        private const uint CAN_EFF_FLAG = 0x80000000;

        [DllImport("libc", SetLastError = true)]
        private static extern int socket(int domain, int type, int protocol);

        [DllImport("libc", SetLastError = true)]
        private static extern int setsockopt(int fd, int level, int name, byte[] value, int length);

        [DllImport("libc", SetLastError = true)]
        private static extern int bind(int fd, byte[] address, int length);

        [DllImport("libc", SetLastError = true)]
        private static extern uint if_nametoindex(string name);

        public static IntPtr CreateCanSocket()
        {
            return (IntPtr)Check(socket(PF_CAN, SOCK_RAW, CAN_RAW), "socket(PF_CAN)");
        }

        public static void EnableCanFd(IntPtr handle, bool enable)
        {
            Check(setsockopt((int)handle, SOL_CAN_RAW, CAN_RAW_FD_FRAMES, BitConverter.GetBytes(enable ? 1 : 0), 4), "CAN_RAW_FD_FRAMES");
        }

        public static void EnableCanFilter(IntPtr handle, IFilterConfigurationCollection filters)
        {
            // struct can_filter { can_id; can_mask; } per filter
            byte[] value = filters.SelectMany(f => BitConverter.GetBytes(f.Value | (f.IsExtendedCanId ? CAN_EFF_FLAG : 0))
                                                   .Concat(BitConverter.GetBytes(f.Mask | CAN_EFF_FLAG))).ToArray();
            Check(setsockopt((int)handle, SOL_CAN_RAW, CAN_RAW_FILTER, value, value.Length), "CAN_RAW_FILTER");
        }

        public static void Bind(IntPtr handle, string adapterName)
        {
            uint index = if_nametoindex(adapterName);
            if (index == 0)
            {
                throw new InvalidOperationException("CAN interface " + adapterName + " not found: " + Marshal.GetLastPInvokeErrorMessage());
            }

            // struct sockaddr_can { can_family; can_ifindex; addr }
            byte[] address = new byte[24];
            BitConverter.GetBytes((ushort)PF_CAN).CopyTo(address, 0);
            BitConverter.GetBytes((int)index).CopyTo(address, 4);
            Check(bind((int)handle, address, address.Length), "bind(" + adapterName + ")");
        }

        private static int Check(int result, string call)
        {
            if (result < 0)
            {
                throw new InvalidOperationException(call + " failed: " + Marshal.GetLastPInvokeErrorMessage());
            }

            return result;
        }
    }
}
