using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Authentication.Models;

namespace Selviria.IoM.AppFramework.Authentication.Profile
{
    /// <summary>
    /// Loads the profile of the user an access token belongs to.
    /// </summary>
    public interface IProfileEndpoint
    {
        Task<User> GetAsync(Token accessToken, CancellationToken cancellationToken = default);
    }
}
