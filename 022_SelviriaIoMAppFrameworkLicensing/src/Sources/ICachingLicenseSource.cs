/*
 * License source that can also store a query result and drop everything stored.
 */
using Selviria.IoM.AppFramework.Licensing.Models;
using System.Threading.Tasks;


namespace Selviria.IoM.AppFramework.Licensing.Sources
{
  internal interface ICachingLicenseSource
    : ILicenseSource
  {
    Task CacheResult (LicenseQueryResult result);


    Task Invalidate ();
  }
}
