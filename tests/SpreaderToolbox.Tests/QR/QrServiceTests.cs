using System.Reflection;
using Microsoft.Extensions.Logging.Abstractions;
using Selviria.SelmeRo.CommonTypes.Public.Common.ShareKeyData;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.Toolbox.DTOs;
using Selviria.SelmeRo.CommonTypes.Public.Toolbox.Sync;
using SpreaderToolbox.API;
using SpreaderToolbox.API.Definitions;
using SpreaderToolbox.Core.Models;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Core.Services.Favorites;
using SpreaderToolbox.QR.Enums;
using SpreaderToolbox.QR.Models;
using SpreaderToolbox.QR.Services;
using SpreaderToolbox.Services.Database;
using SpreaderToolbox.Synchronization.Data;
using SpreaderToolbox.Synchronization.Data.Migrations;
using ZXing;

namespace SpreaderToolbox.QR.Tests;

public sealed class QrServiceTests : IDisposable
{
    /// <summary>The data-sheet server: answers a sync with one fertiliser and its spread setting.</summary>
    public class SelmeRoApi : DispatchProxy
    {
        public List<QrSyncDto> Requests { get; } = new();

        protected override object? Invoke(MethodInfo? method, object?[]? args)
        {
            // Any other server call fails the test by throwing.
            if (method!.Name != nameof(ISelmeRoApi.RequestCustomQrDatasheetData))
                throw new NotSupportedException(method.Name);
            var request = (QrSyncDto)args![0]!;
            // Each sync request is kept so the test can count syncs and check what was asked.
            Requests.Add(request);
            var sheet = new KeySyncPackage
            {
                CustomAppFilterElements = new() { new AppFilterElement { countryRelId = "c1", spreadSettingFilterElements = new() { new SpreadSettingFilterElement { SpreadSettingId = "s1" } } } },
                ObjectToCreate = new() { new SpreadSetting { id = "s1" } },
            };
            // The answered key carries the same public key as the request.
            return Task.FromResult(new KeyValuePair<KeyDto, KeySyncPackage>(new KeyDto { publicKey = request.KeyInfo.publicKey }, sheet));
        }
    }

    /// <summary>The user's settings: the countries the data sheets are asked for.</summary>
    public class Properties : DispatchProxy
    {
        /// <summary>
        /// Only the user setting is answered; any other property call throws.
        /// </summary>
        protected override object? Invoke(MethodInfo? method, object?[]? args) =>
            method!.Name == nameof(IPropertyService.LoadUserSetting) ? new UserSetting { CountryFilter = new() { "DE" } } : throw new NotSupportedException(method.Name);
    }

    private sealed class ApiFactory : IApiFactory
    {
        public ISelmeRoApi Api { get; } = DispatchProxy.Create<ISelmeRoApi, SelmeRoApi>();
        public T Create<T>() => (T)Api;
        public Task<string> ResolveToken() => Task.FromResult(string.Empty);
        public void Dispose() { }
    }

    private sealed class Reports : IReportService
    {
        public List<Exception> Crashes { get; } = new();
        public void Initialize() { }
        public bool CrashReportsEnabled => true;
        public Task SetCrashReportsEnabled(bool enabled) => Task.CompletedTask;
        public void SendCrashReport(Exception exception, Dictionary<string, string>? infos = null) => Crashes.Add(exception);
        public void SendCrashReport(Exception exception, object? attachments) => Crashes.Add(exception);
        public bool AnalyticsEnabled => false;
        public Task SetAnalyticsEnabled(bool enabled) => Task.CompletedTask;
        public void TrackAnalyticsEvent(string name, IDictionary<string, string>? properties = null) { }
    }

    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own database folder.
    /// </summary>
    private readonly string folder = Directory.CreateTempSubdirectory().FullName;
    private readonly DatabaseRegistry registry;
    private readonly ApiFactory api = new();
    private readonly Reports reports = new();
    private readonly QrService service;

    public QrServiceTests()
    {
        // The stores as the app configures them: a new file is migrated up to the app's schema on opening.
        registry = new DatabaseRegistry(DbConnection.CreateConfiguration(folder), new MigrationManager(new InitialMigration(), new MetaDataMigration(NullLoggerFactory.Instance)), NullLoggerFactory.Instance);
        var settings = new FertilizerSettingService(registry, new FavoritesRepository(registry), reports);
        service = new QrService(registry, settings, api, reports, DispatchProxy.Create<IPropertyService, Properties>());
    }

    public void Dispose()
    {
        // The registry is disposed first so its database files are closed before the folder is
        // deleted.
        registry.Dispose();
        Directory.Delete(folder, true);
    }

    /// <summary>
    /// The proxy is typed as the interface, so it is cast through object to reach the recorded
    /// requests.
    /// </summary>
    private SelmeRoApi Server => (SelmeRoApi)(object)api.Api;

    private async Task Scan(string text)
    {
        // Only the text and format are set; raw bytes and result points stay null.
        service.SetResult(new Result(text, null, null, BarcodeFormat.QR_CODE));
        await service.EvaluateResult();
    }

    [Fact]
    public async Task ADataSheetCodeIsSyncedAndStoredAndARescanUpdatesIt()
    {
        // A first scan of a new data-sheet code syncs once, stores one key and one starred
        // favourite.
        await Scan("https://datasheet-link.example/?K7F3Q9X2M4P8R6T1W5Z0&type=datasheet");

        Assert.Equal(QrState.Success, service.QrState);
        var request = Assert.Single(Server.Requests);
        Assert.Equal("K7F3Q9X2M4P8R6T1W5Z0", request.KeyInfo.publicKey);
        Assert.Equal(new[] { "DE" }, request.Countries);
        var key = Assert.Single(await registry.GetOrOpenCollection<KeyObject>(SpreaderQrContentGroup.QrCustoms)!.FindAllAsync());
        Assert.Equal(("K7F3Q9X2M4P8R6T1W5Z0", "duengerempfehlung"), (key.Key, key.KeyType));
        var favorite = Assert.Single(await new FavoritesRepository(registry).GetAllFavorites());
        Assert.True(favorite.hasStar);

        // A rescan of the same code reports Updated and keeps a single stored key.
        await Scan("https://datasheet-link.example/?K7F3Q9X2M4P8R6T1W5Z0&type=datasheet");

        Assert.Equal(QrState.Updated, service.QrState);
        Assert.Single(await registry.GetOrOpenCollection<KeyObject>(SpreaderQrContentGroup.QrCustoms)!.FindAllAsync());
        var setting = Assert.Single(await registry.GetOrOpen(Constants.QrIdent)!.GetCollection<SpreadSetting>().FindAllAsync());
        Assert.Equal("s1", setting.id);
        Assert.Empty(reports.Crashes);
    }

    [Fact]
    public async Task ATextThatIsNoDataSheetCodeIsRefused()
    {
        await Scan("https://example.com/?hello");

        Assert.Equal(QrState.Error, service.QrState);
        Assert.Empty(Server.Requests);
        // A refused text is reported as exactly one crash and sends no sync request.
        Assert.Single(reports.Crashes);
    }
}
