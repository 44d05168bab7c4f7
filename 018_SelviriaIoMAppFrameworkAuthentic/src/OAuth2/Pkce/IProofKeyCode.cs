using Selviria.IoM.AppFramework.Authentication.OAuth2.Models;

namespace Selviria.IoM.AppFramework.Authentication.OAuth2.Pkce
{
    /// <summary>
    /// Creates the verifier and challenge of a PKCE code exchange.
    /// </summary>
    internal interface IProofKeyCode
    {
        CodeChallengePair CreateNewChallenge();
    }
}
