/*
 * Generic data access over a LiteDB collection of T, which is looked up again on every call
 * through the database registered for the Basic content group. Each CRUD method gets the
 * collection, runs one LiteDB call and then calls Dispose. On an exception it sends a crash report
 * and logs the error instead of throwing. Queries then return an empty list or null. The two
 * EnsureIndex methods have no such handling: their exceptions reach the caller, and they skip
 * Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Selviria.IoM.AppFramework.Core.Logging;
using LiteDB;
using Microsoft.Extensions.Logging;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Synchronization.Data;
using SpreaderToolbox.Synchronization.Models;
using SpreaderToolbox.DependencyServices.RepositoryInterfaces;

namespace SpreaderToolbox.Services.Database
{
    public class Repository<T> : IRepository<T>, IDisposable where T : class, new()
    {
        #region Private Objects

        private readonly ILogger _logger;
        private readonly IDatabaseRegistry databaseRegistry;
        private readonly IReportService reportService;

        #endregion Private Objects

        #region Constructor

        public Repository(ILoggerFactory loggerFactory, IDatabaseRegistry databaseRegistry, IReportService reportService)
        {
            _logger = loggerFactory.CreateLogger<Repository<T>>(this);
            this.databaseRegistry = databaseRegistry;
            this.reportService = reportService;
        }

        #endregion Constructor

        #region Protected Methods

        /// <summary>
        /// Asks the registry on every call, so this class holds no connection of its own. Being
        /// protected, it lets subclasses reach the whole database and not just the collection for
        /// T.
        /// </summary>
        protected ILiteDatabase GetConnection()
        {
            return databaseRegistry.GetOrOpen(ContentGroup.Basic).UnderlyingDatabase;
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// With no name given, LiteDB names the collection after the type T.
        /// </summary>
        private ILiteCollection<T> GetCollection()
        {
            return GetConnection().GetCollection<T>();
        }

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Failures are swallowed, so the caller cannot tell whether the rows were stored. Only
        /// this method logs a timestamp and stack trace; the others log just the message.
        /// </summary>
        public void InsertMany(List<T> data)
        {
            try
            {
                // If the collection came back null, nothing is inserted but Dispose still runs.
                GetCollection()?.Insert(data);
                Dispose();
            }
            catch (Exception ex)
            {
                reportService.SendCrashReport(ex);
                _logger?.LogError($"Error : {DateTime.Now} || Error occured in InsertMany, Repository || Error-Message: {ex.Message} || Stacktrace: {ex.StackTrace}");
            }
        }

        public void Insert(T data)
        {
            try
            {
                GetCollection()?.Insert(data);
                Dispose();
            }
            catch (Exception ex)
            {
                reportService.SendCrashReport(ex);
                _logger?.LogError(ex.Message);
            }
        }

        /// <summary>
        /// The number of deleted documents that DeleteMany returns is discarded.
        /// </summary>
        public void Delete(Expression<Func<T, bool>> delExpression)
        {
            try
            {
                GetCollection()?.DeleteMany(delExpression);
                Dispose();
            }
            catch (Exception ex)
            {
                reportService.SendCrashReport(ex);
                _logger?.LogError(ex.Message);
            }
        }

        public void DeleteAll()
        {
            try
            {
                GetCollection()?.DeleteAll();
                Dispose();
            }
            catch (Exception ex)
            {
                reportService.SendCrashReport(ex);
                _logger?.LogError(ex.Message);
            }
        }

        /// <summary>
        /// The field name comes first in LiteDB's argument order, before the property expression.
        /// Returns LiteDB's result, which is false when the index already exists.
        /// </summary>
        public bool EnsureIndex<K>(Expression<Func<T, K>> property, string field, bool unique = false)
        {
            return GetCollection().EnsureIndex(field, property, unique);
        }

        public bool EnsureIndex(string field, string expression, bool unique = false)
        {
            // The cast parses the text as a LiteDB expression, so malformed text throws straight
            // to the caller.
            return GetCollection().EnsureIndex(field, (BsonExpression)expression, unique);
        }

        public List<T> Find(Expression<Func<T, bool>> findExpression)
        {
            try
            {
                // ToList reads all matches before Dispose runs. A null collection yields null
                // here, while an exception yields an empty list.
                var result = GetCollection()
                    ?.Find(findExpression)
                    ?.ToList();
                Dispose();
                return result;
            }
            catch (Exception ex)
            {
                reportService.SendCrashReport(ex);
                _logger?.LogError(ex.Message);
                return new List<T>();
            }
        }

        /// <summary>
        /// Returns null both when nothing matches and when the lookup fails.
        /// </summary>
        public T GetOneById(Expression<Func<T, bool>> idExpression)
        {
            try
            {
                var result = GetCollection()
                    ?.FindOne(idExpression);
                Dispose();
                return result;
            }
            catch (Exception ex)
            {
                reportService.SendCrashReport(ex);
                _logger?.LogError(ex.Message);
                return default(T);
            }
        }

        public List<T> GetAll()
        {
            try
            {
                var result = GetCollection()
                    ?.FindAll()
                    ?.ToList();
                Dispose();
                return result;
            }
            catch (Exception ex)
            {
                reportService.SendCrashReport(ex);
                _logger?.LogError(ex.Message);
                return new List<T>();
            }
        }

        public void Update(T data)
        {
            try
            {
                // The bool from Update is ignored, so updating a document that is not stored fails
                // silently.
                GetCollection()?.Update(data);
                Dispose();
            }
            catch (Exception ex)
            {
                reportService.SendCrashReport(ex);
                _logger?.LogError(ex.Message);
            }
        }

        #endregion Public Methods

        #region IDisposable Support

        /// <summary>
        /// No state is released here, so the repository stays usable afterwards. An override of
        /// Dispose(bool) would run after every successful CRUD call.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        { }

        #endregion
    }
}
