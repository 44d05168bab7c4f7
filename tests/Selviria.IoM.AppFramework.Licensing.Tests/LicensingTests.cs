using Microsoft.Extensions.Logging.Abstractions;
using Selviria.IoM.AppFramework.Authentication.Configuration;
using Selviria.IoM.AppFramework.Authentication.Models;
using Selviria.IoM.AppFramework.Authentication.Setup;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Core.Setup;
using Selviria.IoM.AppFramework.Core.Tests;
using Selviria.IoM.AppFramework.Core.Timers;
using Selviria.IoM.AppFramework.Licensing.Configuration;
using Selviria.IoM.AppFramework.Licensing.Models;
using Selviria.IoM.AppFramework.Licensing.Server;
using Selviria.IoM.AppFramework.Licensing.Setup;

namespace Selviria.IoM.AppFramework.Licensing.Tests;

public sealed class LicensingTests : IDisposable
{
    private sealed class Clock : ITimeSource
    {
        /// <summary>
        /// The tests move this clock forward to age cached answers.
        /// </summary>
        public DateTimeOffset UtcNow { get; set; } = new(2026, 3, 1, 8, 0, 0, TimeSpan.Zero);
    }

    private static readonly MachineInfo Machine = new("M-4711");

    private readonly LicenceGateway gateway = new();
    private readonly Clock clock = new();
    /// <summary>
    /// A cache directory per test instance, removed in Dispose, so no test starts with another's
    /// cached answers.
    /// </summary>
    private readonly string cacheDirectory = Path.Combine(Path.GetTempPath(), "licensing-tests-" + Guid.NewGuid().ToString("N"));
    private readonly ILicensingService service;

    public LicensingTests()
    {
        // Valid for three days, well past the 25 hours the tests advance (23 + 2).
        var token = new Token(LicenceGateway.AccessToken, clock.UtcNow.AddDays(3));
        FrameworkSetup setup = Framework.Setup(new TestPlatform(), NullLoggerFactory.Instance)
            .WithDependencyContainer(new TestContainer(), Framework.Options.UseExternalContainer)
            .WithAuthentication(new AccessTokenAuthenticationConfiguration(token))
            .WithLicensingServices(new LicensingGatewayEndpointConfiguration(gateway.BaseUri, new Uri("https://account.test/licenses")));
        // Registered after WithLicensingServices and before Apply; the container keeps the last
        // registration, so this clock replaces any earlier one.
        setup.RegisterSingleton<ITimeSource>(clock);
        setup.Configuration.GetSection<ILicensingConfigurationSection>().CacheStorageLocation = cacheDirectory;
        setup.Apply();
        service = setup.Resolve<ILicensingService>();
    }

    public void Dispose()
    {
        gateway.Dispose();
        if (Directory.Exists(cacheDirectory)) Directory.Delete(cacheDirectory, true);
    }

    [Fact]
    public async Task LicenceQueryIsAnsweredNoLicence()
    {
        Assert.False(await service.HasLicenseAsync("easycheck", Machine));
        Assert.Empty(await service.FetchLicensesForAsync(Machine));

        // Both queries reach the gateway in order, and the first body carries the machine number.
        Assert.Equal(new[] { "/api/licences/type/easycheck", "/api/licenses/all/machine" }, gateway.Requests.Select(r => r.Path));
        Assert.Contains("\"machinenumber\":\"M-4711\"", gateway.Requests[0].Body);
    }

    [Fact]
    public async Task GatewayErrorWithoutCachedAnswerThrows()
    {
        // Failing before any successful query, so there is no cached answer to fall back on.
        gateway.Failing = true;

        var error = await Assert.ThrowsAsync<LicensingException>(() => service.HasLicenseAsync("easycheck", Machine));
        Assert.Equal(GatewayStatusCode.SERVER_ERROR, error.GatewayStatusCode);
    }

    [Fact]
    public async Task GatewayErrorWithCachedRefusalKeepsRefusingForADayThenThrows()
    {
        // This successful query caches the refusal.
        Assert.False(await service.HasLicenseAsync("easycheck", Machine));
        gateway.Failing = true;

        clock.UtcNow = clock.UtcNow.AddHours(23);
        Assert.False(await service.HasLicenseAsync("easycheck", Machine));
        // At 23 hours the cached refusal answers without a new gateway request.
        Assert.Single(gateway.Requests);

        clock.UtcNow = clock.UtcNow.AddHours(2);
        // At 25 hours the cached refusal is no longer used; the gateway is asked again and its
        // error is thrown.
        var error = await Assert.ThrowsAsync<LicensingException>(() => service.HasLicenseAsync("easycheck", Machine));
        Assert.Equal(GatewayStatusCode.SERVER_ERROR, error.GatewayStatusCode);
        Assert.Equal(2, gateway.Requests.Count);
    }
}
