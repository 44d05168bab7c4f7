/*
 * Creates a CAN socket through native calls and wraps its raw handle in a managed
 * System.Net.Sockets.Socket by reflection, since the handle type and constructors are looked up in
 * the Socket assembly rather than referenced directly. CreateSocket checks for Unix and picks the
 * safe handle type. CreateSocketInternal then makes the native socket, builds the Socket around
 * it, enables CAN FD and returns both in a CanSocketHolder. Each reflection step tries one form
 * and falls back to another, throwing PlatformNotSupportedException when neither exists.
 */
using System;
using System.Net.Sockets;
using System.Reflection;

namespace NorraLix.SocketCan.CanComLx
{
    public sealed class SocketCanFactory : ISocketCanFactory
    {
        private static readonly Type SOCKET_TYPE = typeof(Socket);

        //For possibility to reference later versions of DotNet, we need to calculate the Socket type dynamically
        private static readonly Assembly SOCKETS_ASSEMBLY = SOCKET_TYPE.Assembly;

        public CanSocketHolder CreateSocket()
        {
            if (Environment.OSVersion.Platform != PlatformID.Unix) throw new PlatformNotSupportedException("Only supported on Unix");
            var safeHandleType = SafeSocketHandleType();
            return CreateSocketInternal(safeHandleType);
        }

        private static Type SafeSocketHandleType()
        {
            // Looks up SafeCloseSocket first and falls back to SafeSocketHandle only when the
            // first name is not found in the assembly.
            var type = SOCKETS_ASSEMBLY.GetType("System.Net.Sockets.SafeCloseSocket");
            if (type == null)
                return SOCKETS_ASSEMBLY.GetType("System.Net.Sockets.SafeSocketHandle");
            return type;
        }

        private CanSocketHolder CreateSocketInternal(Type handleType)
        {
            Socket? socket = null;
            try
            {
                
                var handle = NativeMethods.CreateCanSocket();

                socket = NewSocketFromHandle(handleType, handle);

                // CAN FD is enabled after the Socket exists, so a failure here reaches the catch
                // with socket set, and the Socket is closed and disposed before rethrowing.
                NativeMethods.EnableCanFd(handle, true);

                return new CanSocketHolder(handle, socket);
            }
            catch (Exception)
            {
                if (socket != null)
                {
                    socket.Close();
                    socket.Dispose();
                }
                throw;
            }
        }

        private static Socket NewSocketFromHandle(Type handleType, IntPtr handle)
        {
            var ctor = SocketConstructor(handleType);
            if (ctor == null)
            {
                throw new PlatformNotSupportedException("Failed to create socket on platform: missing required constructor `Socket(" + handleType.FullName + ")`");
            }
            var handleObj = NewSafeHandleFromHandle(handleType, handle);

            return (Socket)ctor.Invoke(new object[] { handleObj });
        }

        private static object NewSafeHandleFromHandle(Type handleType, IntPtr handle)
        {
            // Prefers a public static CreateSocket(IntPtr) factory on the handle type. Only if
            // that is missing does it fall back to a public (IntPtr, bool) constructor, called
            // with true.
            var createMethod = handleType.GetMethod("CreateSocket", BindingFlags.Public | BindingFlags.Static,
                                            null, new Type[] {typeof(IntPtr)}, null);
            if (createMethod != null)
            {
                return createMethod.Invoke(null, new object[] {handle})!;
            }
            var safeHandleCtor = handleType.GetConstructor(BindingFlags.Public | BindingFlags.Instance,
                                                           null, new Type[] { typeof(IntPtr), typeof(bool) }, null);
            if (safeHandleCtor == null)
            {
                throw new PlatformNotSupportedException("Failed to create socket on platform: missing required constructor `" + handleType.FullName + "(IntPtr, bool)`");
            }
            return safeHandleCtor.Invoke(new object[] { handle, true });
        }

        private static ConstructorInfo? SocketConstructor(Type handleType)
        {
            // Tries a non-public Socket(handle) constructor first, then a public one. It returns
            // null when neither matches, which NewSocketFromHandle turns into
            // PlatformNotSupportedException.
            var ctor = SOCKET_TYPE.GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance,
                                            null, new[] { handleType }, null);
            if (ctor == null)
            {
                return SOCKET_TYPE.GetConstructor(BindingFlags.Public | BindingFlags.Instance,
                                                   null, new[] { handleType }, null);
            }
            return ctor;
        }
    }
}
