/*
 * Holds an optional debug token for authentication settings; leaving out the constructor argument
 * makes DebugToken null.
 */
using Selviria.IoM.AppFramework.Authentication.Models;

namespace Selviria.IoM.AppFramework.Authentication.Configuration
{
    public sealed class AccessTokenConfiguration : IAccessTokenConfiguration {
        
        public AccessTokenConfiguration(Token? debugToken = null) {
            DebugToken = debugToken;
        }
        
        public Token? DebugToken { get; }
    }
}
