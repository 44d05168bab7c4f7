/*
 * Generic storage contract for records of type T plus attached binary files. T must be a class
 * with a parameterless constructor, and records are selected, fetched and deleted through
 * expression predicates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;

namespace SpreaderToolbox.DependencyServices.RepositoryInterfaces
{
    public interface IFileRepository<T>
        where T : class, new()
    {
        public void Insert(T data);

        public void Update(T data);

        public T GetOneById(Expression<Func<T, bool>> idExpression);

        public List<T> GetAll();

        public List<T> Find(Expression<Func<T, bool>> findExpression);

        public void Delete(Expression<Func<T, bool>> delExpression);

        /// <summary>
        /// Files are written from a caller-supplied Stream under a string id and file name, and
        /// read back as a MemoryStream by id.
        /// </summary>
        public void StoreFile(string mongoId, string fileName, Stream fileData);

        public void UpdateFile(string mongoId, string fileName, Stream fileData);

        public MemoryStream GetFileData(string fileId);

        public void DeleteFile(string fileId);

        public int GetEasyCount();
    }
}
