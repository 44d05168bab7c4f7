/*
 * A topic type exposes its pattern with {Property} placeholders, as the AppState topics show.
 */
namespace SpreaderToolbox.MQTT
{
    public interface ITopic
    {
        string Pattern { get; }
    }
}
