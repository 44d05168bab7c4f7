// Stand-in for the toolbox REST API's data store (a plain stand-in of the backend, not a product):
// starts from seed.json, keeps in memory what the app posts and computes every answer from that.
using System.Collections.Concurrent;
using LiteDB;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Selviria.SelmeRo.CommonTypes.Public.Common.ShareKeyData;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.System;
using Selviria.SelmeRo.CommonTypes.Public.Toolbox.Data;
using Selviria.SelmeRo.CommonTypes.Public.Toolbox.Enums;
using Selviria.SelmeRo.CommonTypes.Public.Toolbox.Sync;

namespace Backend;

/// <summary>The content of seed.json.</summary>
public sealed class Seed
{
    public string minimumAppVersion { get; set; } = "1.0.0";
    public JObject profile { get; set; } = new();
    public List<string> supportedCountries { get; set; } = new();
    public List<Translation> translations { get; set; } = new();
    public List<SliderPositionFactor> sliderPositionFactors { get; set; } = new();
    public List<WorkingWidthLookupObject> workingWidthLookupObjects { get; set; } = new();
    public List<MachineType> machineTypes { get; set; } = new();
    public List<Disc> discs { get; set; } = new();
    public List<SpreadSetting> spreadSettings { get; set; } = new();
    public List<AppFilterElement> fertilisers { get; set; } = new();
    public List<KeyDto> shareKeys { get; set; } = new();
    public List<Diary> diaries { get; set; } = new();
}

// The wire shapes of the synchronization DTOs (JSON names as the app reads and writes them).
public sealed record UpdateCheckRequest(string lastSync, string lastBasicSync, List<string> machineTypes, List<string> countries);
public sealed record MachineTypeUpdateState(string key, bool value);
public sealed record UpdateCheckAnswer(bool basicUpdateState, List<MachineTypeUpdateState> machineTypeUpdateStates);
public sealed record BasicSyncAnswer(List<Translation> appTranslations, List<WorkingWidthLookupObject> workingWidthLookupObjects, List<SliderPositionFactor> sliderPositionFactors);
public sealed record MachineProfileRequest(MachineProfile machineProfile, List<string> countries, List<DbRefLite> spreadSettings);
public sealed record SpreadSettingPackage(List<SpreadSetting> objectToCreate, List<SpreadSetting> objectToUpdate, List<string> idsToDelete);
public sealed record MachineProfileAnswer(string dbFileName, SpreadSettingPackage spreadSettingSyncPackage);
public sealed record MachineTypeSetAnswer(MachineType machineType, List<Disc> discs, string id, int version);
public sealed record EasycheckImage(string fileName, string fileType, string blob, long size);
public sealed record Feedback(DateTime CreatedAt, string OriginalImageId, string ProcessedImageId, double? Prediction, string Reason, string DeviceType, int OsVersion);

public sealed class BackendStore
{
    private readonly Seed seed;
    private readonly string databaseFolder;
    private readonly string databasePassword;
    private readonly ConcurrentDictionary<string, Diary> diaries = new(StringComparer.OrdinalIgnoreCase);
    private readonly ConcurrentDictionary<string, string> databaseFiles = new(StringComparer.Ordinal);
    private readonly ConcurrentDictionary<string, (bool Gray, byte[] Data)> images = new(StringComparer.Ordinal);
    private readonly ConcurrentQueue<Feedback> feedbacks = new();

    /// <summary>When the served data last changed: the seed counts as changed at start.</summary>
    public DateTimeOffset ChangedAt { get; } = DateTimeOffset.UtcNow;

    public BackendStore(string seedFile, string dataFolder, string databasePassword)
    {
        seed = JsonConvert.DeserializeObject<Seed>(File.ReadAllText(seedFile)) ?? new Seed();
        foreach (var diary in seed.diaries) diaries[diary.id] = diary;
        databaseFolder = Path.Combine(dataFolder, "databases");
        if (Directory.Exists(databaseFolder)) Directory.Delete(databaseFolder, true);
        Directory.CreateDirectory(databaseFolder);
        this.databasePassword = databasePassword;
    }

    public JObject Profile => seed.profile;

    private static string Country(string code) => code.TrimStart('_').ToLowerInvariant();

    /// <summary>An entry is served for the countries when none are asked, or when one of them is allowed.</summary>
    private static bool ForCountries(List<string> includeOnly, List<string> excluded, IReadOnlyCollection<string> countries) =>
        countries.Count == 0 || countries.Any(c =>
            (includeOnly == null || includeOnly.Count == 0 || includeOnly.Any(i => Country(i) == c)) &&
            (excluded == null || !excluded.Any(e => Country(e) == c)));

    private static bool ForMachineType(List<string> machineTypes, string machineType) =>
        machineTypes != null && machineTypes.Contains(machineType, StringComparer.OrdinalIgnoreCase);

    public UpdateCheckAnswer UpdateCheck(UpdateCheckRequest request)
    {
        bool Outdated(string stamp) => !DateTimeOffset.TryParse(stamp, out var at) || at < ChangedAt;
        var known = seed.machineTypes.Select(t => t.type).ToHashSet(StringComparer.OrdinalIgnoreCase);
        var states = (request.machineTypes ?? new()).Distinct()
            .Select(type => new MachineTypeUpdateState(type, known.Contains(type) && Outdated(request.lastSync))).ToList();
        return new UpdateCheckAnswer(Outdated(request.lastBasicSync), states);
    }

    /// <summary>The translations in the language asked (English where a text has none in it).</summary>
    public BasicSyncAnswer BasicSync(string language)
    {
        var lang = (language ?? "en").Split('-', '_')[0].ToLowerInvariant();
        List<Localisation> Pick(Translation t) =>
            new[] { lang, "en" }.Select(l => t.localisations.Where(x => x.locale.StartsWith(l, StringComparison.OrdinalIgnoreCase)).ToList())
                .FirstOrDefault(list => list.Count > 0) ?? new List<Localisation>();
        var translations = seed.translations.Select(t => new Translation { key = t.key, localisations = Pick(t) })
            .Where(t => t.localisations.Count > 0).ToList();
        return new BasicSyncAnswer(translations, seed.workingWidthLookupObjects, seed.sliderPositionFactors);
    }

    public List<string> SupportedCountries(List<string> asked)
    {
        var wanted = (asked ?? new()).Select(Country).ToHashSet();
        return seed.supportedCountries.Where(c => wanted.Count == 0 || wanted.Contains(Country(c))).ToList();
    }

    public MachineTypeSetAnswer MachineTypeSet(string type)
    {
        var machineType = seed.machineTypes.FirstOrDefault(t => string.Equals(t.type, type, StringComparison.OrdinalIgnoreCase));
        if (machineType == null) return null;
        var discs = seed.discs.Where(d => machineType.discTypes?.Contains(d.type, StringComparer.OrdinalIgnoreCase) == true).ToList();
        return new MachineTypeSetAnswer(machineType, discs, machineType.id, machineType.revision ?? 1);
    }

    /// <summary>
    /// Compares the app's spread settings (id and revision) with the ones served for the profile's machine type and
    /// countries, and names the fertiliser database built for them.
    /// </summary>
    public MachineProfileAnswer MachineProfileSync(MachineProfileRequest request)
    {
        var machineType = request.machineProfile?.spreader?.machineType;
        if (string.IsNullOrEmpty(machineType)) return null;
        var countries = (request.countries ?? new()).Select(Country).Distinct().OrderBy(c => c).ToList();

        var served = ServedSpreadSettings(machineType, countries).ToDictionary(s => s.id);
        var known = (request.spreadSettings ?? new()).Where(r => r?.id != null).GroupBy(r => r.id).ToDictionary(g => g.Key, g => g.First().revision);
        var package = new SpreadSettingPackage(
            served.Values.Where(s => !known.ContainsKey(s.id)).ToList(),
            served.Values.Where(s => known.TryGetValue(s.id, out var revision) && revision != s.revision).ToList(),
            known.Keys.Where(id => !served.ContainsKey(id) && seed.spreadSettings.Any(s => s.id == id)).ToList());

        return new MachineProfileAnswer(BuildDatabase(machineType, countries), package);
    }

    private IEnumerable<SpreadSetting> ServedSpreadSettings(string machineType, IReadOnlyCollection<string> countries)
    {
        var shared = seed.fertilisers.Where(f => f.sharedKeys?.Count > 0)
            .SelectMany(f => f.spreadSettingFilterElements ?? new()).Select(e => e.SpreadSettingId).ToHashSet();
        return seed.spreadSettings.Where(s => s.deletedAt == null && !shared.Contains(s.id) && ForMachineType(s.machineTypes, machineType)
                                              && ForCountries(s.countriesIncludeOnly, s.countriesExcluded, countries));
    }

    /// <summary>
    /// Writes the LiteDB file the app opens as the profile's app filter element database: the collection
    /// AppFilterElement with the fertilisers for the machine type and countries (customer ones only come by QR key),
    /// each narrowed to the spread settings of the machine type.
    /// </summary>
    private string BuildDatabase(string machineType, IReadOnlyList<string> countries)
    {
        var name = string.Concat($"{machineType}_{string.Join("-", countries)}".Select(c => char.IsLetterOrDigit(c) || c == '_' || c == '-' ? c : '_')) + ".db";
        lock (databaseFiles)
        {
            if (databaseFiles.ContainsKey(name)) return name;
            var settings = ServedSpreadSettings(machineType, countries).Select(s => s.id).ToHashSet();
            var elements = seed.fertilisers
                .Where(f => !(f.sharedKeys?.Count > 0) && ForMachineType(f.machineTypes, machineType) && ForCountries(f.countriesIncludeOnly, f.countriesExcluded, countries))
                .Select(f =>
                {
                    var copy = JsonConvert.DeserializeObject<AppFilterElement>(JsonConvert.SerializeObject(f));
                    copy.spreadSettingFilterElements = (f.spreadSettingFilterElements ?? new()).Where(e => settings.Contains(e.SpreadSettingId)).ToList();
                    return copy;
                }).ToList();

            var path = Path.Combine(databaseFolder, name);
            using (var database = new LiteDatabase(new ConnectionString(path) { Connection = ConnectionType.Direct, Password = databasePassword }))
            {
                database.GetCollection<AppFilterElement>().InsertBulk(elements);
            }
            databaseFiles[name] = path;
            return name;
        }
    }

    /// <summary>Only files this store has built can be downloaded.</summary>
    public string DatabasePath(string fileName) => fileName != null && databaseFiles.TryGetValue(fileName, out var path) ? path : null;

    /// <summary>The key and what it unlocks, when the key is known and not expired.</summary>
    public KeyValuePair<KeyDto, KeySyncPackage>? QrSync(string publicKey, List<string> countries)
    {
        var key = seed.shareKeys.FirstOrDefault(k => k.publicKey == publicKey);
        if (key == null || key.dueTimestamp < DateTime.UtcNow) return null;
        var wanted = (countries ?? new()).Select(Country).ToList();
        var elements = seed.fertilisers.Where(f => f.sharedKeys?.Contains(publicKey) == true && ForCountries(f.countriesIncludeOnly, f.countriesExcluded, wanted)).ToList();
        var settingIds = elements.SelectMany(f => f.spreadSettingFilterElements ?? new()).Select(e => e.SpreadSettingId).ToHashSet();
        var package = new KeySyncPackage
        {
            CustomAppFilterElements = elements,
            ObjectToCreate = seed.spreadSettings.Where(s => settingIds.Contains(s.id)).ToList()
        };
        return new KeyValuePair<KeyDto, KeySyncPackage>(key, package);
    }

    /// <summary>The keys (as sent) that are unknown or expired.</summary>
    public List<string> InvalidKeys(List<KeyDto> keys) =>
        (keys ?? new()).Where(k => k?.publicKey != null)
            .Where(k => !seed.shareKeys.Any(s => s.publicKey.StartsWith(k.publicKey, StringComparison.Ordinal) && !(s.dueTimestamp < DateTime.UtcNow)))
            .Select(k => k.publicKey).ToList();

    /// <summary>A diary as JSON; without its history elements unless the full history is asked.</summary>
    public JObject Diary(string id, bool fullHistory)
    {
        if (id == null || !diaries.TryGetValue(id, out var diary)) return null;
        var json = JObject.FromObject(diary, Newtonsoft.Json.JsonSerializer.Create(new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
        if (!fullHistory) json.Remove(nameof(Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.Diary.mobileTestKitTests));
        return json;
    }

    public void PostDiary(Diary diary)
    {
        diary.id ??= Guid.NewGuid().ToString("N");
        diary.alteredAt = DateTime.UtcNow;
        diaries[diary.id] = diary;
    }

    private IEnumerable<Diary> DiariesOf(string machineNumber) =>
        diaries.Values.Where(d => machineNumber != null && string.Equals(d.machineProfile?.spreader?.serialNumber, machineNumber, StringComparison.OrdinalIgnoreCase));

    public List<JObject> DiariesByMachine(string machineNumber) => DiariesOf(machineNumber).Select(d => Diary(d.id, false)).ToList();

    /// <summary>The machine's most recently used diary counts as its active one.</summary>
    public ActiveDiaryState ActiveDiary(string machineNumber)
    {
        var diary = DiariesOf(machineNumber).OrderByDescending(d => d.lastUsage).FirstOrDefault();
        return diary == null ? null : new ActiveDiaryState
        {
            MachineNumber = machineNumber.ToUpperInvariant(),
            DiaryId = diary.id,
            DiaryState = DiaryState.Active,
            ActivatedAt = new DateTimeOffset(DateTime.SpecifyKind(diary.lastUsage, DateTimeKind.Utc))
        };
    }

    /// <summary>False when the blob is no base64 or its length is not the size given.</summary>
    public bool StoreImage(EasycheckImage image, bool gray)
    {
        if (string.IsNullOrEmpty(image?.fileName) || image.blob == null) return false;
        var data = new byte[image.blob.Length];
        if (!Convert.TryFromBase64String(image.blob, data, out var length) || length != image.size) return false;
        images[image.fileName] = (gray, data[..length]);
        return true;
    }

    /// <summary>
    /// An uploaded image as it came; the image of a seed fertiliser or machine type drawn at the size asked, in a
    /// colour of its id; null for any other id.
    /// </summary>
    public (byte[] Data, string Type)? Image(string id, int width, int height)
    {
        if (images.TryGetValue(id, out var image)) return (image.Data, "image/jpeg");
        if (!seed.fertilisers.Any(f => f.imageName == id) && !seed.machineTypes.Any(t => t.imageIdApp == id)) return null;
        return (Png(Math.Clamp(width, 1, 2000), Math.Clamp(height, 1, 2000), (uint)id.Aggregate(17, (h, c) => h * 31 + c) & 0xFFFFFF), "image/png");
    }

    private static byte[] Png(int width, int height, uint rgb)
    {
        var raw = new byte[(width * 3 + 1) * height];
        for (var i = 0; i < raw.Length; i++)
        {
            var column = i % (width * 3 + 1);
            raw[i] = column == 0 ? (byte)0 : (byte)(rgb >> (16 - (column - 1) % 3 * 8));
        }
        using var compressed = new MemoryStream();
        using (var zlib = new System.IO.Compression.ZLibStream(compressed, System.IO.Compression.CompressionLevel.Fastest)) zlib.Write(raw);
        using var png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        void Chunk(string type, byte[] data)
        {
            var body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            var crc = body.Aggregate(0xFFFFFFFFu, (c, b) => Enumerable.Range(0, 8).Aggregate(c ^ b, (x, _) => (x & 1) != 0 ? 0xEDB88320 ^ (x >> 1) : x >> 1));
            png.Write(BigEndian((uint)data.Length));
            png.Write(body);
            png.Write(BigEndian(~crc));
        }
        Chunk("IHDR", BigEndian((uint)width).Concat(BigEndian((uint)height)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
        Chunk("IDAT", compressed.ToArray());
        Chunk("IEND", Array.Empty<byte>());
        return png.ToArray();
    }

    private static byte[] BigEndian(uint value) => new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };

    public void StoreFeedback(Feedback feedback) => feedbacks.Enqueue(feedback);

    public int FeedbackCount => feedbacks.Count;

    /// <summary>The installed version still works when it is at least the seed's minimum version.</summary>
    public bool? Compatible(string installedVersion, string storeVersion)
    {
        if (!Version.TryParse(installedVersion, out var installed) || !Version.TryParse(storeVersion, out _)) return null;
        return installed >= Version.Parse(seed.minimumAppVersion);
    }
}
