/*
 * Records whether the disclaimer was shown, when, and for which app version; PropertyService
 * stores it as JSON with a UTC time.
 */
namespace SpreaderToolbox.Core.Models
{
    using System;

    public class Disclaimer
    {
        public bool IsShown { get; set; }

        public DateTime Date { get; set; }

        public string AppVersion { get; set; }

        public Disclaimer(bool isShown, DateTime date, string appVersion)
        {
            IsShown = isShown;
            Date = date;
            AppVersion = appVersion;
        }
    }
}
