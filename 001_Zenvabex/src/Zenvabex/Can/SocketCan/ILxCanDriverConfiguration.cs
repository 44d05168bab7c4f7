namespace Zenvabex.Can.SocketCan
{
    using API.Can;

    /// <summary>
    /// SocketCAN configuration: the Linux network interface (e.g. can0, vcan0) the driver binds to.
    /// </summary>
    public interface ILxCanDriverConfiguration : ICanDriverConfiguration
    {
        string LxDriverChannel { get; set; }
    }
}
