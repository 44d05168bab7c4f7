namespace SpreaderToolbox.Core.Constants
{
    /// <summary>
    /// Keys of values kept by the property service.
    /// </summary>
    public static class PropertyConstants
    {
        public static class Navigation
        {
            public const string Disclaimer = "disclaimer";

            /// <summary>
            /// True once the user has logged in or skipped the login.
            /// </summary>
            public const string Login = "login";
        }
    }
}
