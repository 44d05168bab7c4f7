using System;
using Xamarin.Essentials;

namespace SpreaderToolbox.API
{
    public static class ApiStorage
    {
        private const string PREFERENCE_ENVIRONMENT = "selected_environment";

        /// <summary>
        /// The environment last given to SetEnvironment, kept across starts; production until one
        /// is set.
        /// </summary>
        public static SpreaderEnvironment SelectedEnvironment =>
            System.Enum.TryParse(Preferences.Get(PREFERENCE_ENVIRONMENT, null), out SpreaderEnvironment environment) ? environment : SpreaderEnvironment.PRODUCTION;

        public static void SetEnvironment(SpreaderEnvironment environment)
        {
            Preferences.Set(PREFERENCE_ENVIRONMENT, environment.ToString());
        }
    }
}
