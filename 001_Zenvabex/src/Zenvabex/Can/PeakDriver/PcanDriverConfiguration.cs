namespace Zenvabex.Can.PeakDriver
{
    using API.Can;

    /// <summary>
    /// PCAN configuration; the channel is the PCAN-Basic channel handle, e.g. "0x51" for the
    /// first USB channel.
    /// </summary>
    public interface IPcanDriverConfiguration : ICanDriverConfiguration
    {
    }

    public class PcanDriverConfiguration : CanDriverConfiguration, IPcanDriverConfiguration
    {
        public PcanDriverConfiguration()
        {
            Channel = "0x51";
        }
    }
}
