/*
 * Manages the signed-in session by keeping the access token, refresh token and user profile in
 * storage. It refreshes an expired access token through the OAuth2 service and fetches the profile
 * with a valid token. Logins obtain a token pair, load the profile (which also stores it), then
 * save the tokens and return a Session built from them. Reading a session goes through
 * GetAccessTokenAsync, which may trigger a refresh, and GetUserAsync, which falls back to the
 * profile endpoint when no user is stored. Logout and InvalidateAccessTokenAsync change only
 * stored state.
 */
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Authentication.Configuration;
using Selviria.IoM.AppFramework.Authentication.Models;
using Selviria.IoM.AppFramework.Authentication.OAuth2;
using Selviria.IoM.AppFramework.Authentication.Profile;
using Selviria.IoM.AppFramework.Authentication.Storage;

#nullable enable

namespace Selviria.IoM.AppFramework.Authentication
{
    internal class AuthenticationService : IAuthenticationService
    {
        private readonly IAuthenticationStorages storages;
        private readonly IOAuth2Service authenticator;
        private readonly IProfileEndpoint profileEndpoint;

        public AuthenticationService(IAuthenticationStorages storages, IOAuth2Service authenticator, IProfileEndpoint profileEndpoint)
        {
            this.storages = storages;
            this.authenticator = authenticator;
            this.profileEndpoint = profileEndpoint;
        }

        /// <summary>
        /// Reuses the stored session when the access token is valid or can be refreshed and a user
        /// is available; otherwise it runs the interactive authentication flow.
        /// </summary>
        public async Task<Session?> LoginAsync()
        {
            var session = await GetCurrentSessionAsync()
                .ConfigureAwait(false);

            session ??= await AuthenticateAsync()
                    .ConfigureAwait(false);

            return session;
        }

        public async Task<Session> LoginAsync(string username, string password)
        {
            var tokenPair = await authenticator.GetAccessTokenWithUserCredentials(username, password)
                .ConfigureAwait(false);

            // The profile is fetched before the tokens are saved, so if the profile endpoint
            // throws, nothing new is written to token storage.
            var user = await FetchUserProfileAsync(tokenPair.AccessToken)
                .ConfigureAwait(false);

            await SaveTokens(tokenPair)
                .ConfigureAwait(false);

            return new Session(tokenPair.AccessToken, user, tokenPair.RefreshToken);
        }

        public void Logout()
        {
            storages.AccessToken.Remove();
            storages.RefreshToken.Remove();
            storages.User.Remove();
        }

        public async Task<Session?> GetCurrentSessionAsync()
        {
            var accessToken = await GetAccessTokenAsync()
                .ConfigureAwait(false);

            // An expired token that could not be refreshed comes back from GetAccessTokenAsync
            // with Valid false, so it ends here as no session.
            if (accessToken == null || !accessToken.Valid)
            {
                return null;
            }

            var user = await GetUserAsync()
                .ConfigureAwait(false);

            if (user == null)
            {
                return null;
            }

            var refreshToken = await storages.RefreshToken.LoadAsync()
                .ConfigureAwait(false);

            return new Session(accessToken, user, refreshToken);
        }

        public async Task<Token?> GetAccessTokenAsync()
        {
            var token = await storages.AccessToken.LoadAsync()
                .ConfigureAwait(false);

            if (token == null)
            {
                return null;
            }

            if (token.Valid)
            {
                return token;
            }

            // When the refresh fails or no refresh token is stored, the expired token is returned
            // rather than null, so callers must still check Valid.
            return await TryRefreshAccessTokenAsync()
                    .ConfigureAwait(false)
                ?? token;
        }

        public async Task<User?> GetUserAsync()
        {
            var user = await storages.User.LoadAsync()
                .ConfigureAwait(false);

            // This runs only when no user is stored; the fetch goes through GetAccessTokenAsync
            // and may refresh the token before calling the profile endpoint.
            user ??= await FetchUserProfileAsync()
                .ConfigureAwait(false);

            return user;
        }

        private async Task<Token?> TryRefreshAccessTokenAsync()
        {
            var headerToken = await storages.RefreshToken.LoadAsync()
                .ConfigureAwait(false);

            if (headerToken == null)
            {
                return null;
            }

            try
            {
                // Only AuthenticationFailedException is caught; other exceptions from the refresh
                // or from saving reach the caller.
                var tokenPair = await authenticator.RefreshAccessTokenAsync(headerToken)
                    .ConfigureAwait(false);

                await SaveTokens(tokenPair)
                    .ConfigureAwait(false);

                return tokenPair.AccessToken;
            }
            catch (Exceptions.AuthenticationFailedException)
            {
                // Refreshing the access token didn't work
                // We return null here so the outer code can handle it
                return null;
            }
        }

        private async Task<Session> AuthenticateAsync()
        {
            var tokenPair = await authenticator.AuthenticateAsync()
                .ConfigureAwait(false);

            // All stored values are cleared before the new pair is saved. SaveTokens skips a null
            // refresh token, so without this a previous refresh token or user could outlive the
            // new login.
            Logout();

            var user = await FetchUserProfileAsync(tokenPair.AccessToken)
                .ConfigureAwait(false);

            await SaveTokens(tokenPair)
                .ConfigureAwait(false);

            return new Session(tokenPair.AccessToken, user, tokenPair.RefreshToken);
        }

        private async Task<User?> FetchUserProfileAsync()
        {
            var accessToken = await GetAccessTokenAsync()
                .ConfigureAwait(false);

            if (accessToken == null || !accessToken.Valid)
            {
                return null;
            }

            return await FetchUserProfileAsync(accessToken).ConfigureAwait(false);
        }

        private async Task<User?> FetchUserProfileAsync(Token accessToken)
        {
            var user = await profileEndpoint.GetAsync(accessToken)
                .ConfigureAwait(false);

            // Each successful fetch overwrites the stored user.
            await storages.User.SaveAsync(user)
                .ConfigureAwait(false);

            return user;
        }

        private async Task SaveTokens(TokenPair pair)
        {
            await storages.AccessToken.SaveAsync(pair.AccessToken)
                .ConfigureAwait(false);

            // A pair without a refresh token leaves any stored refresh token unchanged.
            if (pair.RefreshToken != null)
            {
                await storages.RefreshToken.SaveAsync(pair.RefreshToken)
                    .ConfigureAwait(false);
            }
        }

        public Task InvalidateAccessTokenAsync(Token accessToken)
        {
            // Persisting the invalidated token makes the next GetAccessTokenAsync take the refresh
            // path.
            accessToken.Invalidate();

            return storages.AccessToken.SaveAsync(accessToken);
        }
    }
}
