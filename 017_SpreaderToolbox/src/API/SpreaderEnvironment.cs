/*
 * Environments the app can select; ApiStorage stores them by name, so renaming a member loses a
 * saved choice.
 */
namespace SpreaderToolbox.API
{
    public enum SpreaderEnvironment
    {
        PRODUCTION = 0,
        STAGING = 1,
        DEVELOP = 2,
        LOCAL = 3,
    }
}
