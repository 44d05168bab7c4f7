/*
 * Kinds of identifying values a licensable subject can carry.
 */
namespace Selviria.IoM.AppFramework.Licensing.Models
{
  public enum LicenseSpecifier
  {
    MACHINE_NUMBER,
    TERMINAL_CODE,
  }
}
