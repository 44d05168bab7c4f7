namespace NorraLix.SocketCan.CanComLx
{
    /// <summary>
    /// Creates raw CAN sockets.
    /// </summary>
    public interface ISocketCanFactory
    {
        CanSocketHolder CreateSocket();
    }
}
