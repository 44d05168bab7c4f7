using System.Collections.Generic;

namespace Selviria.SelmeRo.CommonTypes.Public.System
{
    /// <summary>
    /// Text keyed by key (e.g. a user hint key), with one localisation per locale.
    /// </summary>
    public class Translation
    {
        public string key { get; set; }
        public List<Localisation> localisations { get; set; }
    }

    /// <summary>
    /// The text of a translation in one locale, e.g. "en".
    /// </summary>
    public class Localisation
    {
        public string locale { get; set; }
        public string translationValue { get; set; }
    }
}
