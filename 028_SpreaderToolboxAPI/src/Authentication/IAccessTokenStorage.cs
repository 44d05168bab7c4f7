/*
 * Persists and reloads the API access token that the resolver checks before fetching a new one.
 */
using System.Threading.Tasks;
using ApiToken = Selviria.IoM.AppFramework.Authentication.Models.Token;

namespace SpreaderToolbox.API.Authentication
{
    public interface IAccessTokenStorage
    {
        Task StoreApiAccessToken(ApiToken token);

        Task<ApiToken> LoadApiAccessToken();
    }
}
