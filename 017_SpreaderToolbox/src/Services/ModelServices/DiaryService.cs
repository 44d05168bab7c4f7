/*
 * Stores diary records in LiteDB, with one database per machine profile, which is reached through
 * the database registry from the profile id on each diary. Writes pick the target database from
 * diary.machineProfile.id, while reads either scan every registered machine-profile database or
 * open one profile's collection directly. Deletion is either physical (DeleteDiary) or a soft
 * delete that sets flags and saves through UpdateDiary. Most methods catch exceptions, log them,
 * and signal failure by returning null or false, or by returning nothing.
 */
using Selviria.IoM.AppFramework.Core.Logging;
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using JetBrains.Annotations;
using LiteDB;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.ProductDatabase.Models;
using SpreaderToolbox.Synchronization.Data;
using SpreaderToolbox.Synchronization.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace SpreaderToolbox.Services.ModelServices
{
    public class DiaryService : IDiaryService
    {
        private readonly IDatabaseRegistry databaseRegistry;

        private readonly ILogger logger;

        public DiaryService(IDatabaseRegistry databaseRegistry, ILoggerFactory loggerFactory)
        {
            logger = loggerFactory.CreateLogger(this);
            this.databaseRegistry = databaseRegistry;
        }

        /// <summary>
        /// Opens the profile's database if needed and ensures a non-unique index on id on every
        /// call, so each read or write pays for that check.
        /// </summary>
        private ILiteCollection<Diary> GetCollection(Identifiable identifier)
        {
            var collection = databaseRegistry.GetOrOpen(identifier).UnderlyingDatabase.GetCollection<Diary>();
            collection.EnsureIndex(d => d.id, false);
            return collection;
        }
        /// <summary>
        /// The caller's object is changed in place: it gets a fresh ObjectId string as id and a new
        /// version stamp before insertion, and that same instance is returned; null is returned on
        /// any failure.
        /// </summary>
        public Diary CreateDiary([NotNull] Diary diary)
        {
            try
            {
                diary.id = ObjectId.NewObjectId().ToString();
                diary.diaryVersion = (ulong)(new DiaryVersion());

                var identifiable = ContentGroup.GetMachineProfile(diary.machineProfile.id);
                GetCollection(identifiable).Insert(diary);
                return diary;
            }
            catch (Exception ex)
            {
                logger.LogError($"Error : {DateTime.Now} || Error occured in CreateProfile, ProfileService || Error-Message: {ex.Message} || Stacktrace: {ex.StackTrace}");
                return null;
            }
        }
        public Diary UpdateDiary(Diary diary)
        {
            try
            {
                // The version is restamped on every update, so each save, including MarkAsDeleted,
                // changes diaryVersion.
                diary.diaryVersion = (ulong)(new DiaryVersion());
                var identifiable = ContentGroup.GetMachineProfile(diary.machineProfile.id);
                GetCollection(identifiable).Update(diary);
                return diary;
            }
            catch (Exception ex)
            {
                logger.LogError($"Error: {DateTime.Now} || Error occured in CreateProfile, ProfileService || Error-Message: {ex.Message} || Stacktrace: {ex.StackTrace}");
                return null;
            }
        }
        /// <summary>
        /// Unlike CreateDiary, this keeps the incoming id and diaryVersion, so it can store a diary
        /// that already has an identity.
        /// </summary>
        public bool InsertDiary(Diary diary)
        {
            try
            {
                GetCollection(ContentGroup.GetMachineProfile(diary.machineProfile.id)).Insert(diary);
                return true;
            }
            catch (Exception ex)
            {
                logger.LogError($"Error : {DateTime.Now} || Error occured in CreateProfile, ProfileService || Error-Message: {ex.Message} || Stacktrace: {ex.StackTrace}");
                return false;
            }
        }

        /// <summary>
        /// The optional filter runs separately against each machine-profile database and the
        /// results are concatenated. Soft-deleted diaries are dropped unless includeDeleted is set.
        /// </summary>
        public IEnumerable<Diary> GetDiaries(global::System.Linq.Expressions.Expression<Func<Diary, bool>> filter = null, bool includeDeleted = false)
        {
            var profileIdentifiables = databaseRegistry.GetAllIdentifiables().Where(ContentGroup.IsMachineProfile);
            var result = new List<Diary>();

            foreach (var identifiable in profileIdentifiables)
            {
                var collection = GetCollection(identifiable);
                var foundProfiles = filter == null ? collection.FindAll() : collection.Find(filter);

                // Any deleted value other than true is kept.
                result.AddRange(foundProfiles.Where(d => includeDeleted || d.deleted != true));
            }
            return result;
        }

        /// <summary>
        /// Reads one profile's collection without the deleted filter, so soft-deleted diaries are
        /// included.
        /// </summary>
        public Task<IEnumerable<Diary>> GetDiariesForMachineProfile(Identifiable profile)
        {
            var collection = databaseRegistry.GetOrOpenCollection<Diary>(profile);
            var foundProfiles = collection.FindAllAsync();
            return foundProfiles;
        }

        /// <summary>
        /// Goes through GetDiaries with its defaults, so a soft-deleted diary gives null.
        /// SingleOrDefault throws if the same id matches in more than one profile database.
        /// </summary>
        public Diary GetDiary(string id)
        {
            return GetDiaries(d => d.id == id).SingleOrDefault();
        }

        public void DeleteDiary(Diary diary)
        {
            try
            {
                // The id is compared case-insensitively, and DeleteMany removes every match from
                // the collection.
                var expression = (global::System.Linq.Expressions.Expression<Func<Diary, bool>>)(d => d.id.Equals(diary.id, StringComparison.OrdinalIgnoreCase));
                var identifiable = ContentGroup.GetMachineProfile(diary.machineProfile.id);
                GetCollection(identifiable).DeleteMany(expression);
            }
            catch (Exception ex)
            {
                logger.LogError($"Error : {DateTime.Now} || Error occured in DeleteMachineProfile, ProfileService || Error-Message: {ex.Message} || Stacktrace: {ex.StackTrace}");
            }
        }

        public void MarkAsDeleted(Diary diary)
        {
            try
            {
                // A soft delete: the flag and timestamp are saved through UpdateDiary, which
                // catches and logs its own errors.
                diary.deleted = true;
                diary.deletedAt = DateTime.Now;
                UpdateDiary(diary);
            }
            catch (Exception ex)
            {
                logger.LogError($"Error: {DateTime.Now} || Error occured in DeleteMachineProfile, ProfileService || Error-Message: {ex.Message} || Stacktrace: {ex.StackTrace}");
            }
        }
    }
}
