using Xamarin.Essentials.Interfaces;

namespace Selviria.IoM.AppFramework.BLE.Tests;

/// <summary>
/// The phone's preferences, kept in memory for one test.
/// </summary>
internal sealed class MemoryPreferences : IPreferences
{
    /// <summary>
    /// Values keep the type they were set with and Get casts them, so reading a key through the
    /// other type's overload throws InvalidCastException.
    /// </summary>
    private readonly Dictionary<string, object> values = new();
    public string Get(string key, string defaultValue) => values.TryGetValue(key, out var v) ? (string)v : defaultValue;
    public bool Get(string key, bool defaultValue) => values.TryGetValue(key, out var v) ? (bool)v : defaultValue;
    public void Set(string key, string value) => values[key] = value;
    public void Set(string key, bool value) => values[key] = value;
    public void Remove(string key) => values.Remove(key);
}
