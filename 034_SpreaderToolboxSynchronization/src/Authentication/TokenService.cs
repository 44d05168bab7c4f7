/*
 * Hands out an API access token, reusing the stored token while it is still valid and otherwise
 * fetching a new one from the remote token endpoint and storing it. An async lock makes callers
 * take turns. A caller that was waiting on the lock then usually finds the token the first caller
 * just stored, instead of fetching another one. A failed remote call gives null instead of an
 * exception.
 */
using System;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Authentication.Models;
using Selviria.IoM.AppFramework.Authentication.OAuth2.Models.Dtos;
using Nito.AsyncEx;
using Refit;
using SpreaderToolbox.Synchronization.Models;
using SpreaderToolbox.Synchronization.Remote;
using System.Threading;
using SpreaderToolbox.API;
using IAccessTokenStorage = SpreaderToolbox.API.Authentication.IAccessTokenStorage;

namespace SpreaderToolbox.Synchronization.Authentication
{
    public interface ITokenService
    {
        Task<string> GetToken(CancellationToken cancellationToken = default);
    }

    public sealed class TokenService : ITokenService
    {
        private readonly IAccessTokenStorage storage;

        private readonly ITokenApi tokenApi;
        private readonly AsyncLock lck = new AsyncLock();

        public TokenService(IAccessTokenStorage storage, IApiFactory apiFactory)
        {
            this.storage = storage;
            tokenApi = apiFactory.Create<ITokenApi>();
        }

        public async Task<string> GetToken(CancellationToken cancellationToken = default)
        {
            // The lock is held across load, fetch and store, so the stored token never changes
            // between the validity check and the write; cancelling while waiting for the lock ends
            // the call before any token work.
            using var releaser = await lck.LockAsync(cancellationToken).ConfigureAwait(false);

            var accessToken = await storage.LoadApiAccessToken().ConfigureAwait(false);
            if (accessToken is { Valid: true })
                return accessToken.Value;

            // Try to get a new token
            accessToken = await NewTokenFromRemote(cancellationToken).ConfigureAwait(false);
            // Nothing is stored on failure, so the next call tries the remote endpoint again.
            if (accessToken == null)
                return null;

            await storage.StoreApiAccessToken(accessToken).ConfigureAwait(false);
            return accessToken.Value;
        }

        private async Task<Token> NewTokenFromRemote(CancellationToken cancellationToken = default)
        {
            try
            {
                // Always authenticates as Users.Default; the caller has no say in which user the
                // token belongs to.
                var response = await tokenApi.GetToken(Users.Default, cancellationToken).ConfigureAwait(false);

                // Calculate token expiration time in UTC
                var expirationTimeUtc = DateTimeOffset.UtcNow.AddSeconds(response.ExpiresInSeconds);
                // For example, ExpiresInSeconds of 3600 gives an expiry one hour after the
                // response arrived.
                return new Token(response.AccessToken, expirationTimeUtc);
            }
            catch (ApiException)
            {
                // Only Refit's ApiException becomes null; any other exception, including
                // cancellation, reaches the caller of GetToken.
                return null;
            }
        }
    }
}
