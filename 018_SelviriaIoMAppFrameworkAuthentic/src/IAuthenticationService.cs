/*
 * Defines the app-facing authentication contract: interactive or credential login yields a
 * Session, after which callers read the session, token or user, invalidate a token, or log out.
 */
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Authentication.Models;

namespace Selviria.IoM.AppFramework.Authentication
{
    public interface IAuthenticationService
    {
        Task<Session> LoginAsync();

        Task<Session> LoginAsync(string username, string password);

        void Logout();
        
        Task<Session> GetCurrentSessionAsync();

        Task<Token> GetAccessTokenAsync();

        Task<User> GetUserAsync();

        Task InvalidateAccessTokenAsync(Token accessToken);
    }
}
