/*
 * Describes the licensing gateway API base address and the license management page address.
 */
using System;


namespace Selviria.IoM.AppFramework.Licensing.Configuration
{
  public interface ILicensingEndpointConfiguration
  {
    Uri GatewayApiBase { get; }

    Uri LicensesManagementUrl { get; }
  }
}
