/*
 * Holds the CAN settings a driver reads: baud rate, channel and whether bus errors are ignored,
 * with 500K baud and errors not ignored by default.
 */
namespace Zenvabex.Can
{
    using API.Can;

    public class CanDriverConfiguration : ICanDriverConfiguration
    {
        public CanDriverConfiguration()
            : this(BAUD_RATE.BAUD_500K)
        {
        }

        public CanDriverConfiguration(BAUD_RATE baudRate)
        {
            this.BaudRate = baudRate;
            this.IgnoreBusErrors = false;
        }

        /// <inheritdoc />
        public virtual BAUD_RATE BaudRate { get; set; }

        /// <inheritdoc />
        public virtual string Channel { get; set; }

        /// <inheritdoc />
        public bool IgnoreBusErrors { get; set; }

        /// <summary>
        /// Claims only the PeakCan driver type; subclasses override this to claim theirs.
        /// </summary>
        public virtual bool IsConfigurationOfDriver(CanDriverType canDriverType)
        {
            return canDriverType == CanDriverType.PeakCan;
        }
    }
}
