/*
 * Possible states of a license: invalid, active or deactivated.
 */
namespace Selviria.IoM.AppFramework.Licensing.Models
{
  public enum LicenseState
  {
    INVALID,
    ACTIVE,
    DEACTIVATED,
  }
}
