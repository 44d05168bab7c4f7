/*
 * Public licensing entry point: asks whether a licensable subject holds a license of a given type,
 * lists all licenses of a machine, and drops cached results.
 */
using Selviria.IoM.AppFramework.Licensing.Models;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;


namespace Selviria.IoM.AppFramework.Licensing
{
  public interface ILicensingService
  {
    Task<bool> HasLicenseAsync (LicenseType type, ILicensable licensable, CancellationToken cancellationToken = default);


    Task<IReadOnlyCollection<LicenseInfo>> FetchLicensesForAsync (MachineInfo machine, CancellationToken cancellationToken = default);


    Task InvalidateCaches ();
  }
}
