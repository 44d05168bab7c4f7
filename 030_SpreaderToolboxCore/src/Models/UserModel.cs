/*
 * Serializable copy of a user's identity data, with the e-mail split into two strings;
 * PropertyService builds it when storing a session and turns it back into a User when loading one.
 */
namespace SpreaderToolbox.Core.Models
{
    using System.Collections.Generic;

    public class UserModel
    {
        /// <summary>
        /// Json.NET rebuilds this type through this constructor, matching each parameter to the
        /// property of the same name, so renaming a parameter alone loses that value on load.
        /// </summary>
        public UserModel(string countryCode,
                         string customerNumber,
                         string emailAddress,
                         string displayName,
                         string userName,
                         string? givenName,
                         string? familyName,
                         IReadOnlyList<string> additionalNames)
        {
            CountryCode = countryCode;
            CustomerNumber = customerNumber;
            EmailAddress = emailAddress;
            DisplayName = displayName;
            UserName = userName;
            GivenName = givenName;
            FamilyName = familyName;
            AdditionalNames = additionalNames;
        }

        public string CountryCode { get; }

        public string CustomerNumber { get; }

        public string EmailAddress { get; }

        public string DisplayName { get; }

        public string UserName { get; }

        public string? GivenName { get; }

        public string? FamilyName { get; }

        public IReadOnlyList<string> AdditionalNames { get; }
    }
}
