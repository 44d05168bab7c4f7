/*
 * Gives callers a quick way to reach the framework's first live connection, if one exists.
 */
using System.Diagnostics.CodeAnalysis;

using Selviria.IoM.AppFramework.BLE.Connection;
using Selviria.IoM.AppFramework.BLE.Env;

namespace Selviria.IoM.AppFramework.BLE
{
    public static class BleFrameworkExtensions
    {
        public static bool TryGetFirstConnection(this IBleFramework framework, [MaybeNullWhen(returnValue: false)] out IConnected connected)
        {
            connected = null;
            // Returns false unless the environment is sufficient, since only a sufficient
            // environment exposes connections.
            if (framework.Environment is not ISufficientEnvironment sufficientEnvironment)
            {
                return false;
            }

            if (sufficientEnvironment.Connections.Count == 0)
            {
                return false;
            }

            // Connections are checked in enumeration order and the first whose Target is an
            // IConnected wins. References with other targets are skipped, and if none match the
            // method returns false.
            foreach (IConnectionReference connectionReference in sufficientEnvironment.Connections)
            {
                if (connectionReference.Target is IConnected typedConnected)
                {
                    connected = typedConnected;
                    return true;
                }
            }

            connected = null;
            return false;
        }
    }
}
