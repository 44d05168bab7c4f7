/*
 * Holds two name strings, both equal to this class's full type name, for a named HTTP client and
 * JSON serializer.
 */
using System.Diagnostics.CodeAnalysis;

namespace Selviria.IoM.AppFramework.Licensing.Server
{
    [ExcludeFromCodeCoverage]
    public static class LicensingGateway
    {
        public static readonly string HTTP_CLIENT_NAME = typeof(LicensingGateway).FullName;
        public static readonly string JSON_SERIALIZER_NAME = typeof(LicensingGateway).FullName;
    }
}
