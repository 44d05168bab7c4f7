/*
 * Supplies a fixed Token from configuration, exposed as DebugToken.
 */
using Selviria.IoM.AppFramework.Authentication.Models;

namespace Selviria.IoM.AppFramework.Authentication.Configuration
{
    public interface IAccessTokenConfiguration
    {
        Token DebugToken { get; }
    }
}
