/*
 * Converts a profile record into a User, parsing Email with MailAddress, which throws on a null,
 * empty or malformed address, and packing Name1 and Name2 into one array.
 */
using Selviria.IoM.AppFramework.Authentication.Models;
using Selviria.IoM.AppFramework.Authentication.Profile.Models.Dtos;

namespace Selviria.IoM.AppFramework.Authentication.Profile.Models
{
    internal sealed class UserProfileMapper : IMapper<ProfileDto, User>
    {
        public User Map(ProfileDto input)
        {
            return new User(input.CountryCode, input.CustomerNumber, new System.Net.Mail.MailAddress(input.Email),
                input.UserName, input.FirstName, input.LastName, new[] { input.Name1, input.Name2 });
        }
    }
}
