/*
 * Holds shared name constants for authentication; both values are set to this class's full type
 * name, so they are equal.
 */
namespace Selviria.IoM.AppFramework.Authentication
{
    public static class AuthenticationNames
    {
        public static readonly string JSON_NAME = typeof(AuthenticationNames).FullName;
        public static readonly string HTTP_CLIENT_NAME = typeof(AuthenticationNames).FullName;
    }
}
