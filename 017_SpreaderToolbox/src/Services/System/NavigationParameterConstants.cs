/*
 * Navigation parameter keys; nameof makes each value its own name, so TEXT_TYPE is "TEXT_TYPE".
 */
namespace SpreaderToolbox.Services.System
{
    /// <summary>
    /// Navigation parameter constants.
    /// </summary>
    public static class NavigationParameterConstants
    {
        public const string TEXT_TYPE = nameof(TEXT_TYPE);
        public const string IS_INITIAL = nameof(IS_INITIAL);
    }
}
