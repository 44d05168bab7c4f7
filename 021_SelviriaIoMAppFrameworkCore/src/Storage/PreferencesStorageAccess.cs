/*
 * Implements IStorageAccess over the static Xamarin.Essentials Preferences API. Every instance
 * therefore shares one persisted store, and reads return defaultValue when the key is absent.
 */
using System;
using Xamarin.Essentials;

namespace Selviria.IoM.AppFramework.Core.Storage
{
    [Obsolete("Use a less-generic, more-specialized storage mechanism instead")]
    internal sealed class PreferencesStorageAccess : IStorageAccess
    {
        public void SetPreference(string key, string value)
        {
            Xamarin.Essentials.Preferences.Set(key, value);
        }

        public string GetPreferenceValue(string key, string defaultValue)
        {
            return Xamarin.Essentials.Preferences.Get(key, defaultValue);
        }
    }
}
