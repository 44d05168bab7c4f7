using System.Net;
using LiteDB;
using Refit;
using Selviria.IoM.Messaging;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.System;
using SpreaderToolbox.API.Configurations;
using SpreaderToolbox.Synchronization.Authentication;
using SpreaderToolbox.Synchronization.Data;
using SpreaderToolbox.Synchronization.Dtos;
using SpreaderToolbox.Synchronization.Messages;
using SpreaderToolbox.Synchronization.Models;
using SpreaderToolbox.Synchronization.Remote;

namespace SpreaderToolbox.Synchronization.Tests;

public sealed class SynchronizationTests : IDisposable
{
    private const string BASIC = "GET /toolbox/api/basic-sync";
    private const string UPDATE_CHECK = "POST /toolbox/api/update-check/check-for-sync-updates";
    private readonly SyncHarness harness = new();

    public SynchronizationTests()
    {
        // One item of each kind, so each basic collection is expected to hold exactly one entry.
        harness.Api.Json(BASIC, """
            {"appTranslations":[{"key":"spread","localisations":[{"locale":"de","translationValue":"Streuen"}]}],
             "workingWidthLookupObjects":[{"GteStart":0,"LtEnd":12,"UnitType":"m","SpreadSettingWidth":12}],
             "sliderPositionFactors":[{"id":"f1","machineType":"ZA-TS","factor":1.5,"value":2}]}
            """);
    }

    public void Dispose() => harness.Dispose();

    private IDatabaseRegistry Registry => harness.Get<IDatabaseRegistry>();

    [Fact]
    public async Task BasicSyncFillsTheBasicDatabaseAndMarksItCurrent()
    {
        var context = SyncHarness.NewContext();

        await harness.Get<IBasicSynchronization>().Perform(context, default);

        Assert.False(context.HasFailures);
        // The basic content lands in its own database file inside the harness folder.
        Assert.True(File.Exists(Path.Combine(harness.Folder, "basic.db")));
        var translation = Assert.Single(await Registry.GetOrOpenCollection<Translation>(ContentGroup.Basic)!.FindAllAsync());
        Assert.Equal("Streuen", translation.localisations[0].translationValue);
        Assert.Single(await Registry.GetOrOpenCollection<SliderPositionFactor>(ContentGroup.Basic)!.FindAllAsync());
        Assert.Single(await Registry.GetOrOpenCollection<WorkingWidthLookupObject>(ContentGroup.Basic)!.FindAllAsync());
        Assert.Equal(SynchronizationState.CURRENT, (await harness.Get<IContentGroupInfoService>().LoadAsync(ContentGroup.Basic)).ContentState);
    }

    [Fact]
    public async Task FlowsCreatedAndDisposedAtOnceAllLeaveTheActiveFlows()
    {
        // The app syncs its profiles side by side, so their flows come and go at the same time.
        var factory = harness.Get<Processing.ISynchronizationFlowFactory>();
        var context = SyncHarness.NewContext();

        // 4000 flows are created and disposed in parallel; a single lost removal would leave an
        // entry behind.
        await Task.WhenAll(Enumerable.Range(0, 4000).Select(_ => Task.Run(async () =>
            (await factory.Create(context, ContentGroup.Basic, Polly.Policy.NoOpAsync())).Dispose())));

        Assert.Empty(factory.ActiveFlows);
    }

    [Fact]
    public async Task MachineProfileSyncAppliesTheSpreadSettingsAndImportsTheFilterDatabase()
    {
        var profileGroup = ContentGroup.GetMachineProfile("mp1");
        // The stored profile and an older setting at revision 3; the server answer below deletes
        // "old" and creates "new".
        await Registry.GetOrOpenCollection<MachineProfile>(profileGroup)!.InsertAsync(new MachineProfile { id = "mp1", spreader = new Spreader { machineType = "ZA-TS" } });
        await Registry.GetOrOpenCollection<SpreadSetting>(profileGroup)!.InsertAsync(new SpreadSetting { id = "old", revision = 3 });
        string sentProfile = null!;
        // The request body is captured to check that the local setting was sent.
        harness.Api.Routes["POST /toolbox/api/data-sync"] = (_, body) =>
        {
            sentProfile = body;
            return (200, System.Text.Encoding.UTF8.GetBytes("""
                {"dbFileName":"mp1.db","spreadSettingSyncPackage":{"objectToCreate":[{"id":"new","revision":1}],"objectToUpdate":[],"idsToDelete":["old"]}}
                """));
        };
        // The download returns the bytes of a LiteDB file built by FilterDatabase.
        harness.Api.Routes["GET /toolbox/api/data-sync/download-database"] = (_, _) => (200, FilterDatabase());

        var context = SyncHarness.NewContext();
        await harness.Get<IMachineProfileSynchronization>().Perform(context, "mp1");

        Assert.False(context.HasFailures);
        Assert.Contains("\"old\"", sentProfile);
        Assert.Equal("new", Assert.Single(await Registry.GetOrOpenCollection<SpreadSetting>(profileGroup)!.FindAllAsync()).id);
        // The downloaded database becomes the app filter element group of mp1. The favourite
        // processor is told about that group exactly once.
        var filterElements = Registry.GetOrOpen(ContentGroup.GetAppFilterElement("mp1"))!.UnderlyingDatabase.GetCollection("filter");
        Assert.Equal("KAS 27", Assert.Single(filterElements.FindAll())["name"].AsString);
        Assert.Equal(ContentGroup.GetAppFilterElement("mp1"), Assert.Single(harness.FavouriteUpdates).AppFilterElementIdentifier);
    }

    [Fact]
    public async Task DailyCheckAsksTheServerOnceADayAndRunsTheBasicSyncItReports()
    {
        // The check reports a basic update, so the daily check must run the basic sync.
        harness.Api.Json(UPDATE_CHECK, """{"basicUpdateState":true,"machineTypeUpdateStates":[]}""");
        var dailyCheck = harness.Get<IDailyCheckSynchronization>();

        var first = SyncHarness.NewContext();
        await dailyCheck.Perform(first, default);
        // A second incremental run on the same day asks neither route again.
        await dailyCheck.Perform(SyncHarness.NewContext(), default);

        Assert.False(first.HasFailures);
        Assert.Equal(1, harness.Api.CallsTo(UPDATE_CHECK));
        Assert.Equal(1, harness.Api.CallsTo(BASIC));
        // A FULL request asks the server again despite the earlier check.
        await dailyCheck.Perform(SyncHarness.NewContext(SynchronizationModeRequest.FULL), default);
        Assert.Equal(2, harness.Api.CallsTo(UPDATE_CHECK));
    }

    [Fact]
    public async Task UpdatingSyncRetriesThreeTimesThenFailsTheContextAndPublishesTheError()
    {
        // The group is stored as CURRENT beforehand, to show that a failed sync leaves that state
        // in place.
        await harness.Get<IContentGroupInfoService>().StoreAsync(new ContentGroupInfo(ContentGroup.Basic, SynchronizationState.CURRENT, DateTimeOffset.UtcNow));
        harness.Api.Routes[BASIC] = (_, _) => (500, Array.Empty<byte>());
        var errors = new List<SynchronizationErrorMessage>();
        harness.Get<IHub>().Subscribe<SynchronizationErrorMessage>(errors.Add);
        var context = SyncHarness.NewContext();

        await harness.Get<IBasicSynchronization>().Perform(context, default);

        // Four calls: the first attempt plus three retries.
        Assert.Equal(4, harness.Api.CallsTo(BASIC));
        // The last ApiException is recorded in the context instead of escaping Perform.
        Assert.Equal(HttpStatusCode.InternalServerError, Assert.IsType<ApiException>(Assert.Single(context.Failures)).StatusCode);
        Assert.Equal(ContentGroup.Basic, Assert.Single(errors).Identifier);
        Assert.Equal(SynchronizationState.CURRENT, (await harness.Get<IContentGroupInfoService>().LoadAsync(ContentGroup.Basic)).ContentState);
    }

    [Fact]
    public async Task RefitFactorySendsTheTokenItsTokenServiceFetchedAndStored()
    {
        // The store starts empty, so the token service must authenticate before the first call.
        var storage = new SyncHarness.TokenStorage(null);
        // A factory of its own, without the harness's preloaded token.
        var factory = new RefitApiFactory(new ApiEndpointConfiguration(harness.Api.BaseAddress));
        factory.TokenService = new TokenService(storage, factory);
        harness.Api.Json("POST /toolbox/api/users/authenticate", """{"access_token":"t1","refresh_token":"r1","expires_in":3600}""");
        string? authorization = null;
        harness.Api.Routes[UPDATE_CHECK] = (request, _) =>
        {
            authorization = request.Headers["Authorization"];
            return (200, System.Text.Encoding.UTF8.GetBytes("""{"basicUpdateState":true}"""));
        };

        // The request content is irrelevant here; only the headers and the answer are checked.
        var response = await factory.Create<ISyncApi>().UpdateCheck(new UpdateCheckDto("", "", [], []));

        Assert.True(response.BasicUpdateState);
        Assert.Equal("Bearer t1", authorization);
        Assert.Equal("t1", (await storage.LoadApiAccessToken()).Value);
    }

    [Fact]
    public async Task ASyncCancelledWhileTheApiAnswersIsNotStoredAsCurrent()
    {
        using var cancellation = new CancellationTokenSource();
        // Cancelling inside the handler means the answer still arrives, but only after the token
        // is cancelled.
        harness.Api.Routes[BASIC] = (_, _) =>
        {
            cancellation.Cancel();
            return (200, System.Text.Encoding.UTF8.GetBytes("{}"));
        };
        var context = SyncHarness.NewContext();

        await harness.Get<IBasicSynchronization>().Perform(context, cancellation.Token);

        // A cancelled sync records no failure.
        Assert.False(context.HasFailures);
        // The answer is not stored as current after cancellation.
        Assert.NotEqual(SynchronizationState.CURRENT, (await harness.Get<IContentGroupInfoService>().LoadAsync(ContentGroup.Basic)).ContentState);
    }

    private byte[] FilterDatabase()
    {
        // Built in a subfolder of the harness folder, so Dispose removes it as well.
        string path = Path.Combine(Directory.CreateDirectory(Path.Combine(harness.Folder, "server")).FullName, "filter.db");
        // The database is closed before its bytes are read, so the file is complete.
        using (var database = new LiteDatabase(path))
        {
            database.GetCollection("filter").Insert(new BsonDocument { ["name"] = "KAS 27" });
        }
        return File.ReadAllBytes(path);
    }
}
