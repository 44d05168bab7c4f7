/*
 * Refit interface that posts a user to the authenticate endpoint. The reply is an access token
 * exchange, which TokenService turns into an expiring stored token.
 */
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Authentication.OAuth2.Models.Dtos;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Refit;

namespace SpreaderToolbox.Synchronization.Remote
{
    public interface ITokenApi
    {
        [Post("/toolbox/api/users/authenticate")]
        Task<AccessTokenExchange> GetToken([Body] User user, CancellationToken cancellationToken = default);
    }
}
