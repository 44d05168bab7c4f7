/*
 * Policy name constants; each value equals its own identifier through nameof, so renaming a
 * constant also changes its string value.
 */
namespace SpreaderToolbox.Synchronization.Policies
{
    public static class PolicyName
    {
        public const string SYNCHRONIZATION_INITIAL = nameof(SYNCHRONIZATION_INITIAL);
        public const string SYNCHRONIZATION_UPDATING = nameof(SYNCHRONIZATION_UPDATING);
        public const string DAILYCHECK_SYNCHRONIZATION = nameof(DAILYCHECK_SYNCHRONIZATION);
        public const string SYNCHRONIZATION_DIARY = nameof(SYNCHRONIZATION_DIARY);
    }
}
