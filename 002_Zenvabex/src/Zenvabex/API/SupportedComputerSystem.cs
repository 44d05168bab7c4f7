/*
 * Value type that pairs an OS platform and a processor architecture with a library name. ToString
 * shows only the platform and the architecture, not LibToLoad.
 */
using System.Runtime.InteropServices;

namespace Zenvabex.API
{
    public struct SupportedComputerSystem
    {
        public OSPlatform OperatingSystem { get; set; }

        public Architecture SystemArchitecture { get; set; }

        public string LibToLoad { get; set; }

        public override string ToString()
        {
            return "OS: " + OperatingSystem.ToString() + " " + SystemArchitecture.ToString();
        }
    }
}
