// Stands in for LiteDB.Async's ILiteCollectionAsync<T> / LiteCollectionAsync<T> (package not served):
// each call runs the served LiteDB collection's call off the caller's thread, one call at a time per database as the
// package does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace LiteDB.Async
{
    public interface ILiteCollectionAsync<T>
    {
        Task<IEnumerable<T>> FindAllAsync();
        Task<IEnumerable<T>> FindAsync(Expression<Func<T, bool>> predicate, int skip = 0, int limit = int.MaxValue);
        Task<T> FindOneAsync(Expression<Func<T, bool>> predicate);
        Task<T> FindByIdAsync(BsonValue id);
        Task<int> CountAsync();
        Task<BsonValue> InsertAsync(T entity);
        Task<int> InsertAsync(IEnumerable<T> entities);
        Task<int> InsertBulkAsync(IEnumerable<T> entities, int batchSize = 5000);
        Task<bool> UpdateAsync(T entity);
        Task<bool> UpsertAsync(T entity);
        Task<int> UpsertAsync(IEnumerable<T> entities);
        Task<bool> DeleteAsync(BsonValue id);
        Task<int> DeleteManyAsync(Expression<Func<T, bool>> predicate);
        Task<int> DeleteAllAsync();
        Task<bool> EnsureIndexAsync<K>(string name, Expression<Func<T, K>> keySelector, bool unique = false);
        ILiteQueryableAsync<T> Query();
    }

    public interface ILiteQueryableAsync<T>
    {
        Task<List<T>> ToListAsync();
    }

    /// <summary>A query on the served collection, run off the caller's thread.</summary>
    public class LiteQueryableAsync<T> : ILiteQueryableAsync<T>
    {
        private readonly ILiteQueryable<T> query;
        private readonly object gate;

        public LiteQueryableAsync(ILiteQueryable<T> query, object gate)
        {
            this.query = query;
            this.gate = gate;
        }

        public Task<List<T>> ToListAsync() => Task.Run(() => { lock (gate) return query.ToList(); });
    }

    public class LiteCollectionAsync<T> : ILiteCollectionAsync<T>
    {
        private readonly object gate;

        public LiteCollectionAsync(ILiteCollection<T> collection, object gate)
        {
            UnderlyingCollection = collection;
            this.gate = gate;
        }

        public ILiteCollection<T> UnderlyingCollection { get; }

        private Task<TResult> Run<TResult>(Func<TResult> call) => Task.Run(() => { lock (gate) return call(); });

        // The results are read out before the task ends: LiteDB's cursors must not outlive the call.
        public Task<IEnumerable<T>> FindAllAsync() => Run(() => (IEnumerable<T>)UnderlyingCollection.FindAll().ToList());

        public Task<IEnumerable<T>> FindAsync(Expression<Func<T, bool>> predicate, int skip = 0, int limit = int.MaxValue) =>
            Run(() => (IEnumerable<T>)UnderlyingCollection.Find(predicate, skip, limit).ToList());

        public Task<T> FindOneAsync(Expression<Func<T, bool>> predicate) => Run(() => UnderlyingCollection.FindOne(predicate));

        public Task<T> FindByIdAsync(BsonValue id) => Run(() => UnderlyingCollection.FindById(id));

        public Task<int> CountAsync() => Run(() => UnderlyingCollection.Count());

        public Task<BsonValue> InsertAsync(T entity) => Run(() => UnderlyingCollection.Insert(entity));

        public Task<int> InsertAsync(IEnumerable<T> entities) => Run(() => UnderlyingCollection.Insert(entities));

        public Task<int> InsertBulkAsync(IEnumerable<T> entities, int batchSize = 5000) => Run(() => UnderlyingCollection.InsertBulk(entities, batchSize));

        public Task<bool> UpdateAsync(T entity) => Run(() => UnderlyingCollection.Update(entity));

        public Task<bool> UpsertAsync(T entity) => Run(() => UnderlyingCollection.Upsert(entity));

        public Task<int> UpsertAsync(IEnumerable<T> entities) => Run(() => UnderlyingCollection.Upsert(entities));

        public Task<bool> DeleteAsync(BsonValue id) => Run(() => UnderlyingCollection.Delete(id));

        public Task<int> DeleteManyAsync(Expression<Func<T, bool>> predicate) => Run(() => UnderlyingCollection.DeleteMany(predicate));

        public Task<int> DeleteAllAsync() => Run(() => UnderlyingCollection.DeleteAll());

        public Task<bool> EnsureIndexAsync<K>(string name, Expression<Func<T, K>> keySelector, bool unique = false) =>
            Run(() => UnderlyingCollection.EnsureIndex(name, keySelector, unique));

        public ILiteQueryableAsync<T> Query() => new LiteQueryableAsync<T>(UnderlyingCollection.Query(), gate);
    }
}
