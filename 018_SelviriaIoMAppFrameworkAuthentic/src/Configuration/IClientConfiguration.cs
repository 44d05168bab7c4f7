namespace Selviria.IoM.AppFramework.Authentication.Configuration
{
    /// <summary>
    /// How this app is known to the sign-in server.
    /// </summary>
    public interface IClientConfiguration
    {
        string ClientId { get; }

        string ClientSecret { get; }

        /// <summary>
        /// The URI the browser flow returns to.
        /// </summary>
        string Redirect { get; }
    }
}
