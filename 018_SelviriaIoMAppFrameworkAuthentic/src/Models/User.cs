/*
 * Immutable description of an account holder: country code, customer number, mail address, user
 * name, given, family and additional names, all passed in and stored unchanged with no checks.
 */
using System.Collections.Generic;
using System.Net.Mail;

namespace Selviria.IoM.AppFramework.Authentication.Models
{
    public class User
    {
        public User(string countryCode, string customerNumber, MailAddress email, string userName, string givenName,
            string familyName, IReadOnlyList<string> additionalNames)
        {
            CountryCode = countryCode;
            CustomerNumber = customerNumber;
            Email = email;
            GivenName = givenName;
            FamilyName = familyName;
            // The list reference is kept as given; nulls are accepted here for this and every
            // other argument.
            AdditionalNames = additionalNames;
            UserName = userName;
        }

        public string CountryCode { get; }
        
        public string CustomerNumber { get; }

        public MailAddress Email { get; }

        public string UserName { get; }

        public string GivenName { get; }

        public string FamilyName { get; }

        public IReadOnlyList<string> AdditionalNames { get; }

        /// <summary>
        /// Formats as the user name followed by the mail address in parentheses.
        /// </summary>
        public override string ToString()
        {
            return $"{UserName} ({Email})";
        }
    }
}
