namespace SpreaderToolbox.API
{
    public static class ApiStorage
    {
        /// <summary>
        /// Always production, whatever SetEnvironment is given.
        /// </summary>
        public static SpreaderEnvironment SelectedEnvironment => SpreaderEnvironment.PRODUCTION;

        public static void SetEnvironment(SpreaderEnvironment environment)
        {
        }
    }
}
