/*
 * Anything licensable exposes its identifying values keyed by specifier kind.
 */
using System.Collections.Generic;


namespace Selviria.IoM.AppFramework.Licensing.Models
{
  public interface ILicensable
  {
    IReadOnlyDictionary<LicenseSpecifier, string> Specifiers
    {
      get;
    }
  }
}
