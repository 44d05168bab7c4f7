/*
 * Immutable record grouping a PKCE challenge, its verifier and the challenge method name, such as
 * "S256".
 */
namespace Selviria.IoM.AppFramework.Authentication.OAuth2.Models
{
    internal class CodeChallengePair
    {
        public CodeChallengePair(string challenge, string verifier, string method)
        {
            Challenge = challenge;
            Verifier = verifier;
            Method = method;
        }

        public string Challenge { get; }

        public string Verifier { get; }

        public string Method { get; }
    }
}
