/*
 * Supplies an access token string, reusing a stored token while it is still valid and otherwise
 * fetching a new one through the token endpoint and storing it. One async lock serializes every
 * Resolve call, so concurrent callers do not fetch in parallel. A failed fetch yields null.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Nito.AsyncEx;
using SpreaderToolbox.API.Definitions;
using ApiToken = Selviria.IoM.AppFramework.Authentication.Models.Token;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;

namespace SpreaderToolbox.API.Authentication
{
    internal sealed class DefaultTokenResolver : ITokenResolver
    {
        private readonly IAccessTokenStorage storage;
        private readonly ITokenApi tokenApi;
        /// <summary>
        /// The lock is held across load, fetch and store, so a waiting caller then finds the token
        /// the first caller stored.
        /// </summary>
        private readonly AsyncLock lck = new AsyncLock();

        public DefaultTokenResolver(IAccessTokenStorage storage, ITokenApi tokenApi)
        {
            this.storage = storage;
            this.tokenApi = tokenApi;
        }

        public async Task<string> Resolve(CancellationToken cancellationToken = default)
        {
            using (await this.lck.LockAsync(cancellationToken).ConfigureAwait(false))
            {
                ApiToken accessToken = await this.storage.LoadApiAccessToken().ConfigureAwait(false);

                if (accessToken != null && accessToken.Valid)
                {
                    return accessToken.Value;
                }

                accessToken = await NewTokenFromRemote(cancellationToken).ConfigureAwait(false);

                // Null means the remote call threw a Refit API error. Nothing is stored, so the
                // next call tries again.
                if (accessToken == null)
                {
                    return null;
                }
                else
                {
                    await this.storage.StoreApiAccessToken(accessToken).ConfigureAwait(false);
                    return accessToken.Value;
                }
            }
        }


        private async Task<ApiToken> NewTokenFromRemote(CancellationToken cancellationToken = default)
        {
            try
            {
                var user = Users.Default;
                var exchange = await this.tokenApi.GetToken(user, cancellationToken).ConfigureAwait(false);
                // Expiry is counted from the moment of the fetch, so a token with ExpiresInSeconds
                // 3600 fetched at time t is valid until t plus one hour.
                DateTimeOffset validUntil = DateTimeOffset.UtcNow.AddSeconds(exchange.ExpiresInSeconds);
                return new ApiToken(exchange.AccessToken, validUntil);
            }
            catch (Refit.ApiException)
            {
                return null;
            }
        }

    }
}
