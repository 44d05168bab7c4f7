using System;
using Zenvabex.API.Uds;

namespace Zenvabex.Uds
{
    public class UdsClientConfiguration : IUdsClientConfiguration
    {
        /// <summary>
        /// TimeoutTp is read only when UdsClientZenvabex is constructed. Set it before creating the
        /// client. Prio is a J1939 priority, 0 highest to 7 lowest.
        /// </summary>
        public UdsClientConfiguration()
        {
            this.P2DefaultTimeout = TimeSpan.FromMilliseconds(50.0);
            this.P2DefaultTimeoutExtended = TimeSpan.FromMilliseconds(500.0);
            this.Prio = 6;
            this.FunctionalDestinationAddress = 0xFF;
            this.S3Timeout = TimeSpan.FromMilliseconds(5000.0);
            this.TimeoutTp = TimeSpan.FromSeconds(1.0);
        }

        public byte FunctionalDestinationAddress { get; set; }

        public TimeSpan P2DefaultTimeout { get; set; }

        public TimeSpan P2DefaultTimeoutExtended { get; set; }

        public byte Prio { get; set; }

        public TimeSpan S3Timeout { get; set; }

        public TimeSpan TimeoutTp { get; set; }
    }
}
