// Stands in for LiteDB.Async's ILiteDatabaseAsync / LiteDatabaseAsync (package not served):
// wraps a served LiteDB database and hands its collections out as async ones.
using System;

namespace LiteDB.Async
{
    public interface ILiteDatabaseAsync : IDisposable
    {
        ILiteCollectionAsync<T> GetCollection<T>();
        ILiteDatabase UnderlyingDatabase { get; }
    }

    public class LiteDatabaseAsync : ILiteDatabaseAsync
    {
        public LiteDatabaseAsync(ILiteDatabase database)
        {
            UnderlyingDatabase = database ?? throw new ArgumentNullException(nameof(database));
        }

        public ILiteDatabase UnderlyingDatabase { get; }

        public ILiteCollectionAsync<T> GetCollection<T>() => new LiteCollectionAsync<T>(UnderlyingDatabase.GetCollection<T>(), this);

        public void Dispose() => UnderlyingDatabase.Dispose();
    }
}
