/*
 * Server-side status text values for active and deactivated licenses.
 */
namespace Selviria.IoM.AppFramework.Licensing.Server.Dto
{
  internal static class LicenseStatus
  {
    public const string ACTIVE = "active";
    public const string DEACTIVATED = "deactivated";
  }
}
