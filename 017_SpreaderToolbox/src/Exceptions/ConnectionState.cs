/*
 * Two-value connection status in which Connected is value zero and so the default.
 */
namespace SpreaderToolbox.Exceptions
{
    public enum ConnectionState { Connected, NotConnected };
}
