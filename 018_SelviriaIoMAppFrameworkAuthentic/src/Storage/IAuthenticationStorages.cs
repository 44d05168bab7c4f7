using Selviria.IoM.AppFramework.Authentication.Models;

namespace Selviria.IoM.AppFramework.Authentication.Storage
{
    /// <summary>
    /// Where the tokens and the signed-in user are kept between app starts.
    /// </summary>
    public interface IAuthenticationStorages
    {
        IObjectStorage<Token> AccessToken { get; }

        IObjectStorage<Token> RefreshToken { get; }

        IObjectStorage<User> User { get; }
    }
}
