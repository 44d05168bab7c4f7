using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.DependencyServices.ModelServiceInterfaces
{
    /// <summary>
    /// Service interface for diary information
    /// </summary>
    public interface IDiaryService
    {
        /// <summary>
        /// Creates the diary - can be an unsaved one
        /// </summary>
        Diary CreateDiary(Diary diary);

        /// <summary>
        /// Updates/Inserts the diary
        /// </summary>
        /// <returns>Updated diary</returns>
        Diary UpdateDiary(Diary diary);

        /// <summary>
        /// Saves the diary and merges it with the cache
        /// </summary>
        bool InsertDiary(Diary diary);

        /// <summary>
        /// Gets all diaries.
        /// </summary>
        /// <param name="filter">Filter for the diaries.</param>
        /// <param name="includeDeleted">Include deleted diaries.</param>
        /// <returns>all diaries matching the defined criteria.</returns>
        IEnumerable<Diary> GetDiaries(Expression<Func<Diary, bool>> filter = null, bool includeDeleted = false);

        /// <summary>
        /// Gets all diaries by a specific machine profile.
        /// </summary>
        /// <param name="profile">The machine profile.</param>
        /// <returns>all diaries matching the defined criteria.</returns>
        Task<IEnumerable<Diary>> GetDiariesForMachineProfile(Identifiable profile);

        /// <summary>
        /// Get the diary by its ID
        /// </summary>
        /// <param name="id">Id as a string</param>
        /// <returns>Specific diary</returns>
        Diary GetDiary(string id);

        /// <summary>
        /// Deletes the diary
        /// </summary>
        void DeleteDiary(Diary diary);

        /// <summary>
        /// Marks the diary as deleted.
        /// </summary>
        /// <param name="diary">The diary to marked as deleted.</param>
        void MarkAsDeleted(Diary diary);
    }
}
