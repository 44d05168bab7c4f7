/*
 * Read-only, flat copy of a signed-in session that PropertyService serializes to JSON in place of
 * the Session type, holding the user and both tokens.
 */
namespace SpreaderToolbox.Core.Models
{
    using Selviria.IoM.AppFramework.Authentication.Models;

    public class SessionModel
    {
        public SessionModel(UserModel user,
                            Token accessToken,
                            Token refreshToken)
        {
            User = user;
            AccessToken = accessToken;
            RefreshToken = refreshToken;
        }

        public UserModel User { get; }

        public Token AccessToken { get; }

        public Token RefreshToken { get; }
    }
}
