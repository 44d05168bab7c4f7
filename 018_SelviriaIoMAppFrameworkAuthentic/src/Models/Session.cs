/*
 * Immutable holder tying an access token, an optional refresh token and the signed-in user
 * together as one session.
 */
using System.Net.Mail;

namespace Selviria.IoM.AppFramework.Authentication.Models
{
    public class Session
    {
        /// <summary>
        /// Overload resolution picks this constructor for a two-argument call, so RefreshToken
        /// stays null there.
        /// </summary>
        public Session(Token accessToken, User user)
        {
            AccessToken = accessToken;
            User = user;
        }

        public Session(Token accessToken, User user, Token refreshToken = null)
            : this(accessToken, user)
        {
            RefreshToken = refreshToken;
        }

        public Token AccessToken { get; }
        
        public Token RefreshToken { get; }

        public User User { get; }
    }
}
