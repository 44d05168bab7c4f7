namespace Selviria.IoM.AppFramework.Authentication.Configuration
{
    /// <summary>
    /// Everything the sign-in needs: the server's endpoints, this app as its client, and an
    /// optional preset token.
    /// </summary>
    public interface IAuthenticationConfiguration : IEndpointConfiguration, IClientConfiguration, IAccessTokenConfiguration
    {
    }
}
