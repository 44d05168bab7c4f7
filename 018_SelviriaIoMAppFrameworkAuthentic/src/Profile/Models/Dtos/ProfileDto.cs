/*
 * Immutable profile record whose constructor fills every property, leaving each one read-only
 * afterwards. Newtonsoft.Json attributes map each property to a snake_case JSON key such as
 * customer_nr or name_1. The two extra names stay separate fields here, and UserProfileMapper
 * later packs them into a User's additional names.
 */
using Newtonsoft.Json;

namespace Selviria.IoM.AppFramework.Authentication.Profile.Models.Dtos
{
    public class ProfileDto
    {
        public ProfileDto(string countryCode, string customerNumber, string email, string firstName, string lastName, string name1, string name2, string userName)
        {
            CountryCode = countryCode;
            CustomerNumber = customerNumber;
            Email = email;
            FirstName = firstName;
            LastName = lastName;
            Name1 = name1;
            Name2 = name2;
            UserName = userName;
        }

        [JsonProperty("country_code")]
        public string CountryCode { get; }
        [JsonProperty("customer_nr")]
        public string CustomerNumber { get; }
        [JsonProperty("email")]
        public string Email { get; }
        [JsonProperty("firstname")]
        public string FirstName { get; }
        [JsonProperty("lastname")]
        public string LastName { get; }
        [JsonProperty("name_1")]
        public string Name1 { get; }
        [JsonProperty("name_2")]
        public string Name2 { get; }
        [JsonProperty("username")]
        public string UserName { get; }
    }
}
