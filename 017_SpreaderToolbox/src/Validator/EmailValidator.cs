/*
 * Checks whether a string looks like an email address. It first rewrites the domain after the @
 * into its ASCII form, then matches a simple pattern. Invalid domains and regex timeouts report
 * false instead of throwing.
 */
using System;
using System.Text.RegularExpressions;

namespace SpreaderToolbox.Validator
{
    public static class EmailValidator
    {
        /// <summary>
        /// Validates, whether the passed string is a valid email address
        /// Source: https://stackoverflow.com/questions/5342375/ 
        /// </summary>
        public static bool IsValidEmail(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
                return false;

            // The replacement is capped at 200 ms, so a pathological input cannot stall the
            // caller.
            try
            {
                // Normalize the domain
                email = Regex.Replace(email, @"(@)(.+)$", DomainMapper,
                                      RegexOptions.None, TimeSpan.FromMilliseconds(200));
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                // IdnMapping.GetAscii throws this when the domain is not a valid internationalized
                // name.
                return false;
            }

            try
            {
                return Regex.IsMatch(email,
                                     @"^[^@\s]+@[^@\s]+\.[^@\s]+$",
                                     RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }
        }

        internal static string DomainMapper(Match match)
        {
            var idn = new System.Globalization.IdnMapping();

            var domainName = idn.GetAscii(match.Groups[2].Value);

            return match.Groups[1].Value + domainName;
        }
    }
}
