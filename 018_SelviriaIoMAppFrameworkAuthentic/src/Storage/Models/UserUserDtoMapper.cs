/*
 * Converts a User to a UserDto and back for secure storage, one direction for each Map overload.
 * The email goes out as MailAddress.Address and comes back through the MailAddress constructor,
 * which throws on a malformed stored value. AdditionalNames passes through in both directions as
 * the same list reference.
 */
using Selviria.IoM.AppFramework.Authentication.Models;
using Selviria.IoM.AppFramework.Authentication.Storage.Models.Dtos;

namespace Selviria.IoM.AppFramework.Authentication.Storage.Models
{
    internal sealed class UserUserDtoMapper : IMapper<User, UserDto>, IMapper<UserDto, User>
    {
        public UserDto Map(User input)
        {
            return new UserDto(input.CountryCode, input.CustomerNumber, input.Email.Address,
                input.UserName, input.GivenName, input.FamilyName, input.AdditionalNames);
        }

        public User Map(UserDto input)
        {
            return new User(input.CountryCode, input.CustomerNumber, new System.Net.Mail.MailAddress(input.Email),
                input.UserName, input.GivenName, input.FamilyName, input.AdditionalNames);
        }
    }
}
