// Stands in for the Prism.Navigation contracts (Prism.Forms, not served): the navigation service,
// its parameters and result, and the interfaces pages and view models implement to take part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Prism.Navigation
{
    /// <summary>
    /// A name starting with "/" is absolute: its pages replace the application's main page. Any
    /// other name is relative: its pages are pushed from the current page. Segments are separated
    /// by "/", each the name a page was registered for navigation under.
    /// </summary>
    public interface INavigationService
    {
        Task<INavigationResult> NavigateAsync(string name);

        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters);

        /// <summary>
        /// useModalNavigation null pops the navigation page's stack when it holds more than one
        /// page, else the top modal page.
        /// </summary>
        Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true);
    }

    public interface INavigationResult
    {
        bool Success { get; }

        Exception Exception { get; }
    }

    public class NavigationResult : INavigationResult
    {
        public bool Success { get; set; }

        public Exception Exception { get; set; }
    }

    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        void Add(string key, object value);

        bool ContainsKey(string key);

        IEnumerable<string> Keys { get; }

        object this[string key] { get; }

        T GetValue<T>(string key);
    }

    /// <summary>
    /// Keys are compared ordinally and kept in the order they were added.
    /// </summary>
    public class NavigationParameters : INavigationParameters
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        public NavigationParameters()
        {
        }

        /// <summary>
        /// Reads "key=value" pairs separated by "&amp;", with or without a leading "?"; keys and
        /// values are unescaped, values stay strings.
        /// </summary>
        public NavigationParameters(string query)
        {
            foreach (var pair in (query ?? string.Empty).TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var index = pair.IndexOf('=');
                if (index < 0)
                {
                    Add(Uri.UnescapeDataString(pair), null);
                }
                else
                {
                    Add(Uri.UnescapeDataString(pair.Substring(0, index)), Uri.UnescapeDataString(pair.Substring(index + 1)));
                }
            }
        }

        public void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));

        public bool ContainsKey(string key) => _entries.Any(e => string.Equals(e.Key, key, StringComparison.Ordinal));

        public IEnumerable<string> Keys => _entries.Select(e => e.Key);

        /// <summary>
        /// The first value added under the key; null when there is none.
        /// </summary>
        public object this[string key] =>
            _entries.FirstOrDefault(e => string.Equals(e.Key, key, StringComparison.Ordinal)).Value;

        /// <summary>
        /// A missing key or a null value gives default(T); a value of another type is converted
        /// (enums from their name or number).
        /// </summary>
        public T GetValue<T>(string key)
        {
            var value = this[key];
            if (value == null)
            {
                return default;
            }

            if (value is T typed)
            {
                return typed;
            }

            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type.IsEnum)
            {
                return (T)(value is string name ? Enum.Parse(type, name) : Enum.ToObject(type, value));
            }

            return (T)Convert.ChangeType(value, type);
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// Told when its page has been navigated away from and when it has been navigated to.
    /// </summary>
    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);

        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface INavigationAware : INavigatedAware
    {
    }

    /// <summary>
    /// Asked before its page is navigated away from; false cancels the navigation.
    /// </summary>
    public interface IConfirmNavigation
    {
        bool CanNavigate(INavigationParameters parameters);
    }

    /// <summary>
    /// Read from a master-detail page after its detail was set by navigation.
    /// </summary>
    public interface IMasterDetailPageOptions
    {
        bool IsPresentedAfterNavigation { get; }
    }
}
