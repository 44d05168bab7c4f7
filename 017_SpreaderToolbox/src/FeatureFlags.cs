namespace SpreaderToolbox
{
    /// <summary>
    /// Constants are compiled into callers, so changing one needs a rebuild of every user.
    /// </summary>
    public static class FeatureFlags
    {
        // Devs can set these FeatureFlags to true for debugging purpose only, before publishing there must not be true values

        /// <summary>
        /// Disables or enables the Argus Xt function for Zenvabex.
        /// </summary>
        public const bool ARGUS_XT = false;

        /// <summary>
        /// Changes the Assets of Android and iOS dependent on beta.
        /// </summary>
        public const bool BETA = false;

        /// <summary>
        /// Disables the remote logging for Android and iOS.
        /// </summary>
        public const bool REMOTE_LOGGING = false;
    }
}
