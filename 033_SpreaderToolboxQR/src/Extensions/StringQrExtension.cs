/*
 * Classifies text by case-insensitive substring, checked in order, so "machinetype" wins when
 * several markers appear. Null or unmatched text gives "undefiniert".
 */
namespace SpreaderToolbox.QR.Extensions
{
    public static class StringQrExtension
    {
        public static string CheckStringForQrType(this string content)
        {
            if (content?.ToLower().Contains("machinetype") == true) return "konfiguration";
            if (content?.ToLower().Contains("datasheet") == true) return "duengerempfehlung";
            if (content?.ToLower().Contains("servicesheet") == true) return "duengerempfehlung";
            return "undefiniert";
        }
    }
}
