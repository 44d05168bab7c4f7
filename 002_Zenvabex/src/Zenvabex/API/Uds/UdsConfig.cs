/*
 * Holds a UDS destination address and priority, which default to 0xFF and 6. The copy constructor
 * duplicates both values.
 */
namespace Zenvabex.API.Uds
{
    public class UdsConfig
    {
        public UdsConfig()
        {
            Dest = 0xFF;
            Prio = 6;
        }

        public UdsConfig(UdsConfig udsConfig)
        {
            Dest = udsConfig.Dest;
            Prio = udsConfig.Prio;
        }

        public byte Dest { get; set; }

        public byte Prio { get; set; }
    }
}
