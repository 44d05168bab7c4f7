/*
 * Storage-side copy of a user that holds the email as a plain string. It is filled only through
 * its constructor and is read-only afterwards. It has no JSON attributes of its own, so its stored
 * keys follow the serializer's naming of these property names.
 */
using System.Collections.Generic;

namespace Selviria.IoM.AppFramework.Authentication.Storage.Models.Dtos
{
    public class UserDto
    {
        public UserDto(string countryCode, string customerNumber, string email, string userName, string givenName, string familyName, IReadOnlyList<string> additionalNames)
        {
            CountryCode = countryCode;
            CustomerNumber = customerNumber;
            Email = email;
            UserName = userName;
            GivenName = givenName;
            FamilyName = familyName;
            AdditionalNames = additionalNames;
        }

        public string CountryCode { get; }
        public string CustomerNumber { get; }
        public string Email { get; }
        public string UserName { get; }
        public string GivenName { get; }
        public string FamilyName { get; }
        /// <summary>
        /// The list reference passed in is stored as given, not copied.
        /// </summary>
        public IReadOnlyList<string> AdditionalNames { get; }
    }
}
