/*
 * Exposes one primary language and a read-only list of preferred countries.
 */
using System.Collections.Generic;

namespace SpreaderToolbox.Synchronization
{
    public interface ICultureInfoService
    {
        string PrimaryLanguage { get; }
        
        IReadOnlyList<string> PreferredCountries { get; }
    }
}
