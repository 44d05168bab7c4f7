/*
 * Labels scanned QR text with a category by searching it for keywords, ignoring case.
 */
using System;

namespace SpreaderToolbox.Extensions
{
    public static class StringQrExtension
    {
        public static string CheckStringForQrType(this string content)
        {
            // Checks run in order, so text with both "machinetype" and "datasheet" gives
            // "konfiguration"; null or no match gives "undefiniert".
            return content?.ToLower().Contains("machinetype") == true ? "konfiguration" :
                   content?.ToLower().Contains("datasheet") == true ? "duengerempfehlung" :
                   content?.ToLower().Contains("servicesheet") == true ? "duengerempfehlung" :
                   "undefiniert";
        }
    }
}
