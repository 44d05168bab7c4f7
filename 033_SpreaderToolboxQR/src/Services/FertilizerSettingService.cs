/*
 * Stores the fertilizers and spread settings of a synced key package in two steps. First,
 * fertilizer entries are saved as starred favorites keyed by countryRelId, and for favorites that
 * already existed, the ids of their previous spread settings are collected. Next, those old
 * settings are deleted from the QR database and the new ones are bulk-inserted. The outcome is a
 * QrState: Error when either step throws, Updated when old settings were replaced, and Created
 * otherwise.
 */
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.UserDependencies;
using Selviria.SelmeRo.CommonTypes.Public.Toolbox.Sync;
using LiteDB;
using LiteDB.Async;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Core.Services.Favorites;
using SpreaderToolbox.QR.Enums;
using SpreaderToolbox.Synchronization.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SpreaderToolbox.QR.Services
{
    public class FertilizerSettingService : IFertilizerSettingService
    {
        private readonly IDatabaseRegistry databaseRegistry;
        private readonly IFavoritesRepository _favoritesRepository;
        private readonly IReportService reportService;

        public FertilizerSettingService(IDatabaseRegistry databaseRegistry, IFavoritesRepository favoritesRepository, IReportService reportService)
        {
            this.databaseRegistry = databaseRegistry;
            _favoritesRepository = favoritesRepository;
            this.reportService = reportService;
        }

        /// <summary>
        /// Example: three elements, one matching a stored favorite with two settings, give two
        /// existing ids and Updated. A matching favorite with no settings still gives Created,
        /// because only collected ids count.
        /// </summary>
        public async Task<QrState> InsertFertilizerAndSettings(KeySyncPackage keySyncPackage)
        {
            var operationState = QrState.Unknown;
            var existingIds = await InsertFertilizer(keySyncPackage.CustomAppFilterElements);

            // A null list means InsertFertilizer threw, so settings are not written in that case.
            operationState = existingIds == null ? QrState.Error : (existingIds.Any()) ? QrState.Updated : QrState.Created;

            if (operationState != QrState.Error)
            {
                // Passes the collected ids so that previous settings are removed before the new
                // ones go in. A failure here turns Created or Updated into Error.
                bool insertSuccess = await InsertSettings(keySyncPackage.ObjectToCreate, existingIds);
                operationState = insertSuccess ? operationState : QrState.Error;
            }

            return operationState;
        }

        /// <summary>
        /// Returns the spread-setting ids of favorites that already existed, an empty list when
        /// none did, or null after any exception. A null element list throws in the loop and also
        /// ends as null. Favorites saved before an exception are not undone here.
        /// </summary>
        private async Task<List<string>?> InsertFertilizer(List<AppFilterElement> appFilterElements)
        {
            List<string> existingIds = new List<string>();
            try
            {
                foreach (AppFilterElement appFilterElement in appFilterElements)
                {
                    var favorite = await _favoritesRepository.GetFavorite(f => f.appFilterElement.countryRelId == appFilterElement.countryRelId);
                    // Sets the element's id to countryRelId before saving, matching the id given
                    // to new favorites.
                    appFilterElement.id = appFilterElement.countryRelId;
                    if (favorite == null)
                    {
                        var favoriteToPersist = new MaterialFavorite()
                        {
                            id = appFilterElement.countryRelId,
                            appFilterElement = appFilterElement,
                            hasStar = true
                        };
                        await _favoritesRepository.AddOrUpdateFavorite(favoriteToPersist);
                    }
                    else
                    {
                        // Ids are read from the stored element before the next line replaces it;
                        // swapping the two would collect the new settings' ids instead. Ids shared
                        // by several favorites appear more than once.
                        existingIds.AddRange(favorite.appFilterElement.spreadSettingFilterElements.Select(x => x.SpreadSettingId));
                        favorite.appFilterElement = appFilterElement;
                        await _favoritesRepository.AddOrUpdateFavorite(favorite);
                    }
                }
            }
            catch (Exception ex)
            {
                var errorPayload = new Dictionary<string, string>();
                errorPayload.Add("location", "FertilizerSettingService.InsertFertilizer");
                reportService.SendCrashReport(ex, errorPayload);
                return null;
            }

            return existingIds;
        }

        private async Task<bool> InsertSettings(List<SpreadSetting> spreadSettings, List<string> existingObjects)
        {
            try
            {
                // Settings live in the database registered under Constants.QrIdent, not in the
                // favorites repository.
                ILiteCollectionAsync<SpreadSetting> spreadSettingCollection = databaseRegistry.GetOrOpen(Constants.QrIdent).GetCollection<SpreadSetting>();

                if (existingObjects.Any())
                {
                    int deleted = await spreadSettingCollection.DeleteManyAsync(x => existingObjects.Contains(x.id));
                    // A count mismatch, for example from repeated ids, is only reported. The
                    // method goes on and still returns true.
                    if (deleted != existingObjects.Count)
                    {
                        var errorPayload = new Dictionary<string, string>();
                        errorPayload.Add("deletion_uneven_to_existing", "FertilizerSettingService.InsertSettings");
                        errorPayload.Add("deletion_count", deleted.ToString());
                        errorPayload.Add("existing_count", existingObjects.Count.ToString());
                        reportService.SendCrashReport(new Exception("Not all or too many objects could be deleted"), errorPayload);
                    }
                }

                // Inserts in batches of 10. As with deletion, a short count is reported but not
                // treated as failure.
                int inserted = await spreadSettingCollection.InsertBulkAsync(spreadSettings, 10);
                if (inserted != spreadSettings.Count)
                {
                    var errorPayload = new Dictionary<string, string>();
                    errorPayload.Add("insertion_uneven_to_should", "FertilizerSettingService.InsertSettings");
                    errorPayload.Add("inserting_count", inserted.ToString());
                    errorPayload.Add("spread_setting_count", spreadSettings.Count.ToString());
                    reportService.SendCrashReport(new Exception("Not all or too many objects could be inserted"), errorPayload);
                }
            }
            catch (Exception e)
            {
                // Only exceptions make this method return false, which the caller turns into
                // Error.
                var errorPayload = new Dictionary<string, string>();
                errorPayload.Add("error", "FertilizerSettingService.InsertSettings");
                reportService.SendCrashReport(e, errorPayload);
                return false;
            }

            return true;
        }
    }
}
