/*
 * Supplies licensing gateway endpoints for three environments, each built once as a static
 * instance whose gateway host differs only by an infix, plus a constructor for custom addresses.
 */
using System;
using System.Diagnostics.CodeAnalysis;


namespace Selviria.IoM.AppFramework.Licensing.Configuration
{
  [ExcludeFromCodeCoverage]
  public sealed class LicensingGatewayEndpointConfiguration : ILicensingEndpointConfiguration
  {
    public static ILicensingEndpointConfiguration Production
      { get; } = Configuration (string.Empty);


    public static ILicensingEndpointConfiguration Staging
      { get; } = Configuration ("stage-");


    public static ILicensingEndpointConfiguration Development
      { get; } = Configuration ("dev-");


    public LicensingGatewayEndpointConfiguration (Uri gatewayApiBase, Uri licensesManagementUrl)
    {
      GatewayApiBase = gatewayApiBase;
      LicensesManagementUrl = licensesManagementUrl;
    }


    /// <summary>
    /// The infix goes right after "license-", so empty yields the host label license-iom and "dev-"
    /// yields license-dev-iom; the management URL is identical for all three.
    /// </summary>
    private static ILicensingEndpointConfiguration Configuration (string infix) =>
      new LicensingGatewayEndpointConfiguration (
        new Uri ($"https://license-{infix}iom.gateway.example/"),
        new Uri ("https://portal.example/de/account/"));


    public Uri GatewayApiBase
    {
      get;
    }

    public Uri LicensesManagementUrl
    {
      get;
    }
  }
}
