/*
 * Groups the three secure-storage slots used by authentication: the access token, the refresh
 * token and the signed-in user. Tokens are serialized to JSON directly. The User is first mapped
 * to UserDto, which holds the email as a plain string, and is mapped back to a User on load.
 */
using Selviria.IoM.AppFramework.Authentication.Models;
using Selviria.IoM.AppFramework.Authentication.Storage.Models;
using Selviria.IoM.AppFramework.Authentication.Storage.Models.Dtos;
using Selviria.IoM.AppFramework.Core.Json;
using Xamarin.Essentials.Interfaces;

namespace Selviria.IoM.AppFramework.Authentication.Storage
{
    internal class AuthenticationStorages : IAuthenticationStorages
    {
        /// <summary>
        /// Each key names a separate entry in secure storage, so two slots sharing a key would
        /// overwrite each other.
        /// </summary>
        private const string ACCESS_TOKEN_KEY = "access_token";
        private const string REFRESH_TOKEN_KEY = "refresh_token";
        private const string USER_KEY = "user";

        public AuthenticationStorages(ISecureStorage storage, IJsonFactory jsonFactory)
        {
            AccessToken = new ObjectStorage<Token>(storage, jsonFactory, ACCESS_TOKEN_KEY);
            RefreshToken = new ObjectStorage<Token>(storage, jsonFactory, REFRESH_TOKEN_KEY);
            User = MappingObjectStorage<User, UserDto>.Create(new ObjectStorage<UserDto>(storage, jsonFactory, USER_KEY),
                                                              new UserUserDtoMapper());
        }

        public IObjectStorage<Token> AccessToken { get; }
        public IObjectStorage<Token> RefreshToken { get; }
        public IObjectStorage<User> User { get; }
    }
}
