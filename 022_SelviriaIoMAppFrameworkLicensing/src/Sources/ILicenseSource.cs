/*
 * Anything that answers a license query asynchronously with a LicenseQueryResult, optionally
 * cancellable.
 */
using Selviria.IoM.AppFramework.Licensing.Models;
using System.Threading;
using System.Threading.Tasks;


namespace Selviria.IoM.AppFramework.Licensing.Sources
{
  internal interface ILicenseSource
  {
    Task<LicenseQueryResult> RequestLicenses (ILicenseQuery query, CancellationToken cancellationToken = default);
  }
}
