namespace SpreaderToolbox.Core.Models
{
    /// <summary>
    /// The app version whose "What's new" the user has seen.
    /// </summary>
    public record WhatsNewInfo(string AppVersion);

    /// <summary>
    /// A beta key entered for an app version.
    /// </summary>
    public record BetaKey(string Key, string AppVersion);
}
