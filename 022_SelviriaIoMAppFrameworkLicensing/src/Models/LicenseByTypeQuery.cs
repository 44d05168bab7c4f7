/*
 * Query object asking whether a licensable subject holds licenses of one license type, pairing
 * that type with the subject.
 */
using System.Diagnostics.CodeAnalysis;


namespace Selviria.IoM.AppFramework.Licensing.Models
{
  [ExcludeFromCodeCoverage]
  internal sealed class LicenseByTypeQuery : ILicenseQuery
  {
    public LicenseByTypeQuery (LicenseType type, ILicensable subject)
    {
      Type = type;
      Subject = subject;
    }

    public LicenseType Type
    {
      get;
    }
    public ILicensable Subject
    {
      get;
    }
  }
}
