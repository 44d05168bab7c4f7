/*
 * Keeps the first ten countries and prefixes each with an underscore, so "DE","FR" becomes
 * "_DE","_FR".
 */
using System.Collections.Generic;
using System.Linq;

namespace SpreaderToolbox.Synchronization.Remote {
    public static class SyncApi {
        private const int COUNTRIES_LIMIT = 10;

        public static IReadOnlyList<string> PrepareCountries(IEnumerable<string> countries) =>
            countries.Take(COUNTRIES_LIMIT)
                .Select(s => '_' + s)
                .ToArray();
    }
}
