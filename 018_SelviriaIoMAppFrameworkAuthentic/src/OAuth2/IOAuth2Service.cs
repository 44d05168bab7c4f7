/*
 * Internal OAuth2 token operations, each yielding an access/refresh TokenPair: a
 * password-credentials grant, a refresh, and an obsolete parameterless flow.
 */
using System;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Authentication.Models;

namespace Selviria.IoM.AppFramework.Authentication.OAuth2
{
    internal interface IOAuth2Service
    {
        [Obsolete("Please use GetAccessTokenWithUserCredentials instead.")]
        Task<TokenPair> AuthenticateAsync();

        Task<TokenPair> GetAccessTokenWithUserCredentials(string username, string password);

        Task<TokenPair> RefreshAccessTokenAsync(Token refreshToken);
    }
}
