/*
 * Contract for the two gateway calls, licenses by type and all licenses for a machine; each
 * answers with a Result holding either the response list or a GatewayError, and may be cancelled.
 */
using Selviria.IoM.AppFramework.Core.Functional;
using Selviria.IoM.AppFramework.Licensing.Server.Dto;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;


namespace Selviria.IoM.AppFramework.Licensing.Server
{
  internal interface IGatewayConnection
  {
    Task<Result<IReadOnlyList<LicenseStatusResponse>, GatewayError>> GetLicensesByType (
      string licenseType,
      LicenseByTypeRequest request,
      CancellationToken cancellationToken = default);


    Task<Result<IReadOnlyList<LicenseForMachineResponse>, GatewayError>> GetAllLicensesForMachine (
      AllLicensesForMachineRequest request,
      CancellationToken cancellationToken = default);
  }
}
