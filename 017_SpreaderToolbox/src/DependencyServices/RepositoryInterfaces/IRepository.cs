/*
 * Generic record store contract for classes with a parameterless constructor. It offers single and
 * bulk insert, predicate-based lookup and deletion, full deletion and index creation.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace SpreaderToolbox.DependencyServices.RepositoryInterfaces
{
    public interface IRepository<T>
        where T : class, new()
    {
        public void InsertMany(List<T> data);

        public void Insert(T data);

        public void Update(T data);

        public T GetOneById(Expression<Func<T, bool>> idExpression);

        public List<T> GetAll();

        public List<T> Find(Expression<Func<T, bool>> findExpression);

        public void Delete(Expression<Func<T, bool>> delExpression);

        public void DeleteAll();

        /// <summary>
        /// Both EnsureIndex overloads default to a non-unique index and report the outcome as a
        /// bool. This one names the field by a typed property expression, the other by a string.
        /// </summary>
        public bool EnsureIndex<K>(
            Expression<Func<T, K>> property,
            string expression,
            bool unique = false
        );

        public bool EnsureIndex(string field, string expression, bool unique = false);
    }
}
