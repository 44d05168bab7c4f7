/*
 * Three app states, two of them foreground, one with XT focused.
 */
namespace SpreaderToolbox.ArgusXTOnline.Lifecycle.Models
{
    public enum ArgusXTState
    {
        Background,
        Foreground,
        ForegroundXTFocused
    }
}
