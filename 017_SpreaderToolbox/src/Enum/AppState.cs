/*
 * Two app states: foreground and background.
 */
namespace SpreaderToolbox.Enum
{
    public enum AppState
    {
        FOREGROUND,
        BACKGROUND
    }
}
