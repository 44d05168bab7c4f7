// Stands in for Xamarin.Essentials WebAuthenticator: the login page is opened without a screen; its redirects are
// followed as a browser would until the sign-in server sends the callback URI, whose parameters make the result.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class WebAuthenticatorResult
    {
        public WebAuthenticatorResult(IDictionary<string, string> properties)
        {
            Properties = new Dictionary<string, string>(properties);
        }

        public DateTimeOffset Timestamp { get; } = DateTimeOffset.UtcNow;

        public Dictionary<string, string> Properties { get; }

        public string Get(string key) => Properties.TryGetValue(key, out var value) ? value : null;

        public string AccessToken => Get("access_token");

        public string RefreshToken => Get("refresh_token");

        public DateTimeOffset? ExpiresIn => Expiry("expires_in");

        public DateTimeOffset? RefreshTokenExpiresIn => Expiry("refresh_token_expires_in");

        DateTimeOffset? Expiry(string key) =>
            long.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var seconds) ? Timestamp.AddSeconds(seconds) : (DateTimeOffset?)null;
    }
}

namespace Xamarin.Essentials.Interfaces
{
    public interface IWebAuthenticator
    {
        Task<WebAuthenticatorResult> AuthenticateAsync(Uri url, Uri callbackUrl);
    }
}

namespace Xamarin.Essentials.Implementation
{
    public class WebAuthenticatorImplementation : Interfaces.IWebAuthenticator
    {
        public async Task<WebAuthenticatorResult> AuthenticateAsync(Uri url, Uri callbackUrl)
        {
            Console.WriteLine($"[browser] {url.AbsoluteUri}");
            using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = true });
            var callback = callbackUrl.GetLeftPart(UriPartial.Path).TrimEnd('/');
            // At most ten redirects are followed, and then the call ends as cancelled; a browser
            // would keep following them.
            for (var hop = 0; hop < 10; hop++)
            {
                using var response = await http.GetAsync(url).ConfigureAwait(false);
                if (response.Headers.Location == null)
                    break;
                url = response.Headers.Location.IsAbsoluteUri ? response.Headers.Location : new Uri(url, response.Headers.Location);
                if (url.GetLeftPart(UriPartial.Path).TrimEnd('/').Equals(callback, StringComparison.OrdinalIgnoreCase))
                    return new WebAuthenticatorResult(Parameters(url));
            }
            // The page asked for input nobody gives here: like a user closing the browser.
            throw new TaskCanceledException("The login page did not return to " + callbackUrl);
        }

        static Dictionary<string, string> Parameters(Uri uri)
        {
            var values = new Dictionary<string, string>();
            foreach (var part in (uri.Query.TrimStart('?') + "&" + uri.Fragment.TrimStart('#')).Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var pair = part.Split('=', 2);
                values[Uri.UnescapeDataString(pair[0])] = pair.Length > 1 ? Uri.UnescapeDataString(pair[1].Replace('+', ' ')) : string.Empty;
            }
            return values;
        }
    }
}
