using System.Text;
using Microsoft.Extensions.Logging.Abstractions;

namespace Selviria.IoM.AppFramework.BlobStorage.FileSystem.Tests;

public sealed class BlobStorageTests : IDisposable
{
    private static readonly DateTimeOffset Monday = new(2026, 3, 2, 8, 0, 0, TimeSpan.Zero);
    /// <summary>
    /// A fresh directory per test instance, so no test sees another's blobs.
    /// </summary>
    private readonly string directory = Path.Combine(Path.GetTempPath(), "blobs-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        // The directory may never have been created if the test ended before anything was written.
        if (Directory.Exists(directory)) Directory.Delete(directory, true);
    }

    private IBlobStorage NewMultiFileStorage() =>
        new MultiFileBlobStorage(new IO.FileSystem().DirectoryInfo.FromDirectoryName(directory)).WithLogging("blobs", NullLoggerFactory.Instance);

    private static Blob NewBlob(string name, DateTimeOffset at, string text) => new(name, at, Encoding.UTF8.GetBytes(text));

    private static string Text(IBlob blob) => Encoding.UTF8.GetString(blob.Contents.Span);

    [Fact]
    public async Task BlobsArePersistedAndFetchedOldestFirst()
    {
        var storage = NewMultiFileStorage();
        // Persisted newest first, so the oldest-first order asserted below comes from
        // LastModifiedAt, not from insertion order.
        await storage.Persist(NewBlob("newer", Monday.AddHours(1), "second"));
        await storage.Persist(NewBlob("older", Monday, "first"));

        var oldest = await storage.GetOldestEntry();
        Assert.Equal(("older", "first", Monday), (oldest.Meta.Name, Text(oldest), oldest.Meta.LastModifiedAt));
        Assert.Equal("older", (await storage.GetOldestEntryInfo()).Name);

        var infos = await storage.GetAllEntryInfos().ToListAsync();
        Assert.Equal(new[] { "older", "newer" }, infos.Select(i => i.Name));
        Assert.Equal("second", Text(await storage.Fetch(infos[1])));
        // Size is the UTF-8 byte count of the contents: "second" is 6 bytes.
        Assert.Equal(6u, infos[1].Size);
    }

    [Fact]
    public async Task RemovedBlobIsGoneAndCannotBeRemovedTwice()
    {
        var storage = NewMultiFileStorage();
        var persisted = await storage.Persist(NewBlob("entry", Monday, "x"));

        await persisted.Remove();

        Assert.Null(await storage.GetOldestEntry());
        // A second Remove on the same entry throws instead of doing nothing.
        await Assert.ThrowsAsync<InvalidOperationException>(() => persisted.Remove());
    }

    [Fact]
    public async Task PurgeRemovesEveryEntry()
    {
        var storage = NewMultiFileStorage();
        await storage.Persist(NewBlob("a", Monday, "1"));
        await storage.Persist(NewBlob("b", Monday.AddMinutes(1), "2"));

        var removed = await storage.Purge();

        Assert.Equal(new[] { "a", "b" }, removed.Select(i => i.Name));
        Assert.Empty(await storage.GetAllEntryInfos().ToListAsync());
    }

    [Fact]
    public async Task SingleFileStorageKeepsOnlyTheLastBlob()
    {
        var file = new IO.FileSystem().FileInfo.FromFileName(Path.Combine(Directory.CreateDirectory(directory).FullName, "single"));
        var storage = new SingleFileBlobStorage(file);
        // Before anything is persisted, Fetch throws EntryNotFoundException.
        await Assert.ThrowsAsync<EntryNotFoundException>(() => storage.Fetch(null!));

        await storage.Persist(NewBlob("single", Monday, "old"));
        // The second Persist replaces the first, so only "new" is fetched and exactly one entry is
        // listed.
        await storage.Persist(NewBlob("single", Monday, "new"));

        Assert.Equal("new", Text(await storage.GetOldestEntry()));
        Assert.Single(await storage.GetAllEntryInfos().ToListAsync());
    }
}
