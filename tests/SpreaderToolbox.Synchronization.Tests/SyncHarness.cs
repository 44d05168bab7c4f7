using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Selviria.IoM.AppFramework.Authentication.Models;
using SpreaderToolbox.API;
using SpreaderToolbox.API.Authentication;
using SpreaderToolbox.API.Configurations;
using SpreaderToolbox.Synchronization.Data;
using SpreaderToolbox.Synchronization.Data.Migrations;
using SpreaderToolbox.Synchronization.Dtos;
using SpreaderToolbox.Synchronization.Models;
using SpreaderToolbox.Synchronization.Policies;
using SpreaderToolbox.Synchronization.Processing;
using SpreaderToolbox.Synchronization.Setup;
using SpreaderToolbox.Synchronization.Tracking;

namespace SpreaderToolbox.Synchronization.Tests;

/// <summary>
/// The sync services as the app registers them (SynchronizationSetup), on a LiteDB folder of their
/// own and the loopback API.
/// </summary>
public sealed class SyncHarness : IDisposable
{
    public readonly LoopbackApi Api = new();
    /// <summary>
    /// Each harness gets its own temporary folder; Dispose deletes it.
    /// </summary>
    public readonly string Folder = Directory.CreateTempSubdirectory("sync").FullName;
    public readonly List<AppFilterElementSynchronizationPackage> FavouriteUpdates = new();
    public readonly ServiceProvider Services;

    public SyncHarness()
    {
        var services = new ServiceCollection();
        // Every registration is a singleton. Each interface resolves to the one instance of its
        // concrete type, so all of its interfaces share state.
        SynchronizationSetup.RegisterTypes(
            (from, to) => services.AddSingleton(from, to),
            (type, interfaces) =>
            {
                services.AddSingleton(type);
                foreach (var i in interfaces) services.AddSingleton(i, p => p.GetRequiredService(type));
            });
        // The API factory starts with a token that expires an hour after the harness is created.
        var storage = new TokenStorage(new Token("api-token", DateTimeOffset.UtcNow.AddHours(1)));
        services.AddSingleton<ILoggerFactory>(NullLoggerFactory.Instance)
            .AddSingleton(PolicyProvider.CreateRegistry())
            .AddSingleton<ITrackingService, NoTrackingService>()
            .AddSingleton<IDatabaseConfiguration>(new DatabaseConfiguration(Folder, 1))
            .AddSingleton<IMigration>(new MigrationManager(new InitialMigration()))
            .AddSingleton<ICultureInfoService>(new Culture())
            .AddSingleton<IProcessor<AppFilterElementSynchronizationPackage>>(new FavouriteProcessor(FavouriteUpdates))
            .AddSingleton(new ApiFactoryBuilder(new ApiEndpointConfiguration(Api.BaseAddress, TimeSpan.FromSeconds(10))).WithAccessTokenStorage(storage).Build());
        Services = services.BuildServiceProvider();
    }

    public T Get<T>() where T : notnull => Services.GetRequiredService<T>();

    public static MutableContext NewContext(SynchronizationModeRequest mode = SynchronizationModeRequest.INCREMENTAL) =>
        new(DateTimeOffset.UtcNow, CancellationToken.None, mode: mode);

    public void Dispose()
    {
        // Services go first so nothing still uses the database folder when it is deleted below.
        Services.Dispose();
        Api.Dispose();
        Directory.Delete(Folder, true);
    }

    /// <summary>
    /// Kept public so tests can start from an empty store or read back what was stored.
    /// </summary>
    public sealed class TokenStorage(Token? token) : IAccessTokenStorage
    {
        public Task StoreApiAccessToken(Token value) => Task.FromResult(token = value);
        public Task<Token> LoadApiAccessToken() => Task.FromResult(token);
    }

    private sealed class Culture : ICultureInfoService
    {
        public string PrimaryLanguage => "de";
        public IReadOnlyList<string> PreferredCountries => new[] { "DE", "AT" };
    }

    /// <summary>
    /// Records each favourite package the sync hands over, for assertions.
    /// </summary>
    private sealed class FavouriteProcessor(List<AppFilterElementSynchronizationPackage> seen) : IProcessor<AppFilterElementSynchronizationPackage>
    {
        public Task Process(AppFilterElementSynchronizationPackage item)
        {
            seen.Add(item);
            return Task.CompletedTask;
        }
    }
}
