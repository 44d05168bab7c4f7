using Force.DeepCloner;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;
using Polly.Registry;
using Selviria.IoM.AppFramework.Core.Timers;
using Selviria.IoM.ProductDatabase;
using Selviria.IoM.ProductDatabase.Protocol;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.UserDependencies;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadSettingDependencies;
using SpreaderToolbox.API;
using SpreaderToolbox.MQTT;
using SpreaderToolbox.MQTT.Diary;
using SpreaderToolbox.ProductDatabase;
using SpreaderToolbox.ProductDatabase.CommonTypes;
using SpreaderToolbox.ProductDatabase.Mappings;
using SpreaderToolbox.ProductDatabase.Mappings.Properties;
using SpreaderToolbox.Synchronization.Entities.Diaries.Local;
using SpreaderToolbox.Synchronization.Entities.Diaries.ProductDatabase;
using SpreaderToolbox.Synchronization.Entities.Diaries.SelmeRoApi;
using SpreaderToolbox.Synchronization.Entities.Strategies;
using SpreaderToolbox.Synchronization.Models;
using SpreaderToolbox.Synchronization.Processing;
using SpreaderToolbox.Synchronization.Tests;

namespace SpreaderToolbox.Synchronization.Entities.Diaries.Tests;

/// <summary>
/// The diary synchronization wired as the app's setup wires it: the backend on the left, the local
/// diaries, the spreader's product database on the right.
/// </summary>
public sealed class DiarySynchronizationTests : IDisposable
{
    private const string MACHINE = "ZA41234567";
    private readonly SyncHarness harness = new();
    private readonly Machine machine = new();
    private readonly Broker broker = new();
    private readonly Diaries local = new();
    private readonly Dictionary<string, Diary> backend = new();
    private readonly List<DiarySynchronizationEventArgs> synchronized = new();
    private readonly DefaultDiaryEntitySynchronization sync;

    public DiarySynchronizationTests()
    {
        // This profile names MACHINE as its spreader serial; every test diary embeds it, so
        // Diaries.ForMachine finds them.
        harness.Get<Data.IDatabaseRegistry>().GetOrOpenCollection<MachineProfile>(ContentGroup.GetMachineProfile("mp1"))!
            .InsertAsync(Profile()).Wait();
        // Answers the stored diary for the diaryId query, or 404 when the backend has none.
        harness.Api.Routes["GET /toolbox/api/diaries"] = (request, _) => backend.TryGetValue(request.QueryString["diaryId"]!, out var diary)
            ? (200, System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(diary))) : (404, []);
        // Stores whatever is posted under its id, so a test reads pushed diaries back from
        // backend.
        harness.Api.Routes["POST /toolbox/api/diaries"] = (_, body) =>
        {
            var diary = JsonConvert.DeserializeObject<Diary>(body)!;
            backend[diary.id] = diary;
            return (200, []);
        };
        // The backend names d1 as the diary for MACHINE.
        harness.Api.Json("GET /toolbox/api/active-diaries/machine", $$"""{"machineNumber":"{{MACHINE}}","diaryId":"d1","diaryState":1}""");

        var logs = NullLoggerFactory.Instance;
        var api = harness.Get<IApiFactory>();
        var policies = harness.Get<IReadOnlyPolicyRegistry<string>>();
        var index = new DiaryIndex(machine, policies, machine, logs);
        var activeDiaries = new SelmeRoApiActiveDiaryRepository(api);
        var strategies = new DiaryStrategyFactory(local, api, machine, new ProductPropertyMapping(machine, machine),
            new DefaultServer(ServerType.APP_VIA_BLE, machine, new DateTimeOffsetTimeSource()), index,
            new DiarySynchronizationOptions(TransferMode.UNQUESTIONED), broker, new HistoryElementFactory(logs), activeDiaries, logs);
        // The sources are in left, local, right order: backend, local diaries, product database.
        // This matches the compact revision strings asserted below, such as "5, 3, UNKNOWN".
        var resolver = new VersionSourceRevisionInfoResolver<Diary>(new SelmeRoApiEntityVersionSource(api, logs),
            new LocalEntityVersionSource(local, logs), new ProductDatabaseEntityVersionSource(index, logs));
        // The backend holds complete diaries and the machine only reduced ones; a conflict merges
        // from the complete site first.
        var strategy = new DefaultSynchronizationStrategy(new DefaultSynchronizationStrategyOptions(
            new SiteInfo(EntitySite.SelmeRoApi, "SelmeRo API", DataCapabilities.COMPLETE_ENTITIES),
            new SiteInfo(EntitySite.ProductDatabase, "product database", DataCapabilities.REDUCED_ENTITIES), strategies), logs);
        sync = new DefaultDiaryEntitySynchronization(harness.Get<IReadOnlyRepository<MachineProfile>>(), index, activeDiaries,
            resolver, strategy, harness.Get<ISynchronizationFlowFactory>(), policies, machine, local, logs);
        sync.DiarySynchronized += (_, e) => synchronized.Add(e);
    }

    public void Dispose() => harness.Dispose();

    private static MachineProfile Profile() => new()
    {
        id = "mp1",
        spreader = new Spreader { serialNumber = MACHINE, machineType = "ZA-TS", settingsMachineType = "ZATS", configuration = new MachineConfiguration() },
    };

    /// <summary>
    /// Every diary has id "d1"; disc speed can be varied so a value written to the machine can be
    /// recognised after the merge.
    /// </summary>
    private static Diary Diary(string name, ulong version, int discSpeed = 720) => new()
    {
        id = "d1",
        name = name,
        diaryVersion = version,
        machineProfile = Profile(),
        materialFavorite = new MaterialFavorite { appFilterElement = new AppFilterElement { name = "KAS 27 % N" } },
        initialSpreadSetting = new SpreadSetting
        {
            id = "s1",
            disc = new Disc { type = "AutoTS 2" },
            workingWidth = 24,
            calFactor = 1.05,
            normalSpreading = new NormalSpreading { discSpeed = discSpeed, dropPoint = 25 },
            manualSliderPosition = new ManualSliderPosition { applicationRate = 300 },
        },
    };

    /// <summary>
    /// Each call runs one full pass with a new context, so failures from earlier passes never show
    /// up here.
    /// </summary>
    private async Task<MutableContext> Synchronize()
    {
        var context = new MutableContext(DateTimeOffset.UtcNow, CancellationToken.None);
        await sync.Perform(context);
        return context;
    }

    [Fact]
    public async Task NewerBackendVersionIsPulledIntoTheLocalDiary()
    {
        // Local 3 against backend 5 gives a pull.
        await local.Persist("d1", Diary("local", 3));
        backend["d1"] = Diary("backend", 5);

        var context = await Synchronize();

        Assert.Empty(context.Failures);
        var diary = (await local.GetById("d1"))!;
        Assert.Equal(("backend", 5ul), (diary.name, diary.diaryVersion!.Value));
        // The machine is not connected in this test, so its version is UNKNOWN and it takes no
        // part in the plan.
        Assert.Equal("5, 3, UNKNOWN", Assert.Single(synchronized).RevisionInfo.ToString(RevisionInfoFormat.COMPACT));
        // A pull into the local diary publishes nothing.
        Assert.Empty(broker.Published);
    }

    [Fact]
    public async Task NewerLocalVersionIsPushedToTheBackendAndAnnounced()
    {
        await local.Persist("d1", Diary("local", 5));
        backend["d1"] = Diary("backend", 3);

        var context = await Synchronize();

        Assert.Empty(context.Failures);
        Assert.Equal(("local", 5ul), (backend["d1"].name, backend["d1"].diaryVersion!.Value));
        // Pushing to the backend announces d1 as activated for MACHINE.
        var message = Assert.IsType<Message<DiaryStateTopic, DiaryStatePayload>>(Assert.Single(broker.Published));
        Assert.Equal((MACHINE, "d1", true), (message.Topic.SpreaderIdentifier, message.Payload.DiaryId, message.Payload.Activated));
    }

    [Fact]
    public async Task ConflictIsMergedLocallyThenPushedToTheBackendAndTheMachine()
    {
        // Connected here, so the machine's version 6 is readable and takes part in the plan.
        machine.Connected = true;
        var onMachine = new ProductPropertyMapping(machine, machine).Map(new MappingInput(Diary("machine", 6, discSpeed: 900)), 33);
        // The mapped diary spans a primary product at 33 plus additional ones; the primary is
        // written last.
        foreach (var product in onMachine.Additional.Append(onMachine.Primary)) await machine.SetProduct(product);
        await local.Persist("d1", Diary("local", 3));
        // Versions 4, 3 and 6 give a conflict: both remote copies are newer than the local one and
        // differ from each other.
        backend["d1"] = Diary("backend", 4);

        var context = await Synchronize();

        Assert.Empty(context.Failures);
        // The four steps are backend to local, machine to local, local to backend and local to
        // machine.
        Assert.Equal(4, Assert.Single(synchronized).Plan.Steps.Count);
        var diary = (await local.GetById("d1"))!;
        // The name comes from the complete backend copy. The machine's reduced copy arrives as one
        // test that holds its spread setting, with disc speed 900.
        Assert.Equal("backend", diary.name);
        var fromMachine = Assert.Single(diary.mobileTestKitTests!);
        Assert.Equal(("setting", 900), (fromMachine.Origin, fromMachine.SpreadSetting.normalSpreading.discSpeed));
        // The merged test reaches the backend with the same id.
        Assert.Equal(fromMachine.id, Assert.Single(backend["d1"].mobileTestKitTests!).id);
        var versionOnMachine = machine.Products[33].Properties.Single(p => p.Key == ProductPropertyKeys.VERSION.Key).Value;
        // The version written back to product 33 equals the merged local version.
        Assert.Equal(diary.diaryVersion, (ulong)new VersionProperty().Decode(versionOnMachine));
        Assert.Equal([(byte)33], machine.Activated);
    }

    /// <summary>
    /// Every read and write deep-clones, so the test's objects and the sync's objects never share
    /// state.
    /// </summary>
    private sealed class Diaries : IEntityRepository<Diary>
    {
        private readonly Dictionary<string, Diary> stored = new();

        public Task<Diary?> GetById(EntityId id) => Task.FromResult(stored.GetValueOrDefault((string)id!)?.DeepClone());

        public Task Persist(EntityId id, Diary entity) => Task.FromResult(stored[(string)id!] = entity.DeepClone());

        /// <summary>
        /// A diary without a profile or spreader never matches a machine.
        /// </summary>
        public Task<IReadOnlyList<Diary>> ForMachine(MachineNumber machineNumber, CancellationToken cancellationToken = default) =>
            Task.FromResult<IReadOnlyList<Diary>>(stored.Values.Where(d => d.machineProfile?.spreader?.serialNumber == machineNumber).ToList());
    }
}
