/*
 * Defines a minimal string key/value preference store whose reads take a caller-supplied fallback.
 */
using System;

namespace Selviria.IoM.AppFramework.Core.Storage
{
    [Obsolete("Use a less-generic, more-specialized storage mechanism instead")]
    public interface IStorageAccess
    {
        void SetPreference(string key, string value);

        string GetPreferenceValue(string key, string defaultValue);
    }
}
