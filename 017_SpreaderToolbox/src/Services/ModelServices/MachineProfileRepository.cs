/*
 * Keeps each machine profile in its own database collection, named by a content group derived from
 * the profile id, and keeps related state in step with every write. Create, update and insert
 * write the record, then store a content group info entry for synchronization, clear the app
 * filter element cache and, except in create, adjust observation. Reads scan every registered
 * content group that is a machine profile. Delete removes the profile's collection and its app
 * filter element collection, and reassigns the stored profile property when it pointed at the
 * deleted profile. Write methods log and report failures as crash reports and return null or
 * false; read methods let exceptions propagate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Selviria.IoM.AppFramework.Core.Logging;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;

using Microsoft.Extensions.Logging;

using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.Synchronization;
using SpreaderToolbox.Synchronization.Data;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Services.ModelServices
{
    public class MachineProfileRepository : IMachineProfileRepository
    {
        private readonly ILogger _logger;
        private readonly IPropertyService _propertyService;
        private readonly IDatabaseRegistry _databaseRegistry;
        private readonly IContentGroupInfoService _contentGroupInfoService;
        private readonly IMachineProfileObservationService _machineProfileObservationService;
        private readonly IAppFilterElementService _appFilterElementService;
        private readonly IReportService _reportService;

        public MachineProfileRepository(
            ILoggerFactory loggerFactory,
            IPropertyService propertyService,
            IDatabaseRegistry databaseRegistry,
            IContentGroupInfoService contentGroupInfoService,
            IAppFilterElementService appFilterElementService,
            IMachineProfileObservationService machineProfileObservationService,
            IReportService reportService)
        {
            _logger = loggerFactory.CreateLogger<MachineProfileRepository>(this);
            _propertyService = propertyService;
            _databaseRegistry = databaseRegistry;
            _contentGroupInfoService = contentGroupInfoService;
            _appFilterElementService = appFilterElementService;
            _machineProfileObservationService = machineProfileObservationService;
            _reportService = reportService;
        }

        /// <inheritdoc />
        public async Task<MachineProfile> CreateProfile(MachineProfile pObject)
        {
            try
            {
                // Any id the caller set is overwritten with a fresh ObjectId string. The same id
                // then names the collection, so the returned object carries the id it was stored
                // under.
                pObject.id = LiteDB.ObjectId.NewObjectId().ToString();
                var profileId = pObject.id;
                // Because each profile has a collection of its own, that collection holds the
                // single document GetOneById expects.
                await _databaseRegistry.GetOrOpenCollection<MachineProfile>(ContentGroup.GetMachineProfile(profileId)).InsertAsync(pObject);
                var contentGroup = ContentGroup.GetMachineProfile(profileId);
                // A new profile is marked UPDATE_REQUIRED. Update and insert store the enum's
                // default value instead.
                await _contentGroupInfoService.StoreAsync(new ContentGroupInfo(contentGroup, SynchronizationState.UPDATE_REQUIRED));
                // Cached filter elements may cover the set of profiles, so they are dropped after
                // every write.
                _appFilterElementService.ClearCache();

                // Only when no profile id is stored yet does the new profile become the stored
                // one. An existing choice is kept.
                if (string.IsNullOrEmpty(_propertyService.LoadProfiles()))
                {
                    // default setzen, falls noch keine vorhanden sind
                    await _propertyService.StoreProfiles(profileId);
                }
                return pObject;
            }
            catch (Exception ex)
            {
                _logger.LogError("Error : {now} || Error occured in CreateProfile, ProfileService || Error-Message: {message} || Stacktrace: {stackTrace}", DateTime.Now, ex.Message, ex.StackTrace);
                _reportService.SendCrashReport(ex, new Dictionary<string, string>()
                { { "where", "ProfileService" }, { "object", pObject?.id }, { "method", "CreateProfile" } });
                // The caller receives null. Steps that ran before the exception, such as the
                // insert, are not undone.
                return default;
            }
        }

        /// <inheritdoc />
        public async Task<MachineProfile> UpdateProfile(MachineProfile pObject)
        {
            try
            {
                var profileId = pObject.id;

                // The profile id is stored before the comparison, so even an unchanged profile
                // becomes the stored one.
                await _propertyService.StoreProfiles(profileId).ConfigureAwait(false);

                // GetOneById throws when the collection is empty, which lands in the catch block.
                // UpdateProfile therefore returns null for a profile that is not stored yet;
                // InsertProfile handles that case.
                var existingProfile = await GetOneById(profileId).ConfigureAwait(false);
                // If the comparer finds no differences, the method returns early. It then skips
                // the upsert, the sync state, the cache clear and Observe.
                if (new SpreaderToolbox.EqualityComparer.MachineProfileEqualityComparer().Equals(existingProfile, pObject))
                {
                    _logger.LogError("not updating profile with id \"{profileId}\" because it has no changes.", profileId);
                    return pObject;
                }

                // Upsert replaces the stored document. It is reached only when the comparer
                // reported a difference.
                await _databaseRegistry.GetOrOpenCollection<MachineProfile>(ContentGroup.GetMachineProfile(profileId)).UpsertAsync(pObject).ConfigureAwait(false);
                var contentGroup = ContentGroup.GetMachineProfile(profileId);
                await _contentGroupInfoService.StoreAsync(new ContentGroupInfo(contentGroup, default)).ConfigureAwait(false);
                _appFilterElementService.ClearCache();
                await _machineProfileObservationService.Observe(pObject).ConfigureAwait(false);
                return pObject;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error : {now} || Error occured in LoadUpProfileQueue, ProfileService || Error-Message: {message} || Stacktrace: {stackTrace}", DateTime.Now, ex.Message, ex.StackTrace);
                _reportService.SendCrashReport(ex, new Dictionary<string, string>()
                { { "where", "ProfileService" }, { "object", pObject?.id }, { "method", "UpdateProfile" } });
                return default;
            }
        }

        /// <summary>
        /// Same write path as UpdateProfile, but with no existence check and no comparison. It
        /// works for profiles absent locally and keeps the caller's id. It returns true or false
        /// rather than the object.
        /// </summary>
        public async Task<bool> InsertProfile(MachineProfile pObject)
        {
            try
            {
                var profileId = pObject.id;

                await _propertyService.StoreProfiles(profileId).ConfigureAwait(false);

                await _databaseRegistry.GetOrOpenCollection<MachineProfile>(ContentGroup.GetMachineProfile(profileId)).UpsertAsync(pObject).ConfigureAwait(false);
                var contentGroup = ContentGroup.GetMachineProfile(profileId);
                await _contentGroupInfoService.StoreAsync(new ContentGroupInfo(contentGroup, default)).ConfigureAwait(false);
                _appFilterElementService.ClearCache();
                // Stopping before observing restarts observation with the newly written object,
                // instead of adding a second observation for the same profile.
                await _machineProfileObservationService.StopObserving(pObject).ConfigureAwait(false);
                await _machineProfileObservationService.Observe(pObject).ConfigureAwait(false);
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError("Error : {now} || Error occured in LoadUpProfileQueue, ProfileService || Error-Message: {message} || Stacktrace: {stackTrace}", DateTime.Now, ex.Message, ex.StackTrace);
                _reportService.SendCrashReport(ex, new Dictionary<string, string>()
                { { "where", "ProfileService" }, { "object", pObject?.id }, { "method", "UpdateProfile" } });
                return false;
            }
        }

        /// <inheritdoc />
        public async Task<IEnumerable<MachineProfile>> GetMachineProfiles(global::System.Linq.Expressions.Expression<Func<MachineProfile, bool>> filter = null)
        {
            var machineProfiles = new List<MachineProfile>();
            // Every identifiable known to the registry is filtered to machine profile content
            // groups. Each match then opens or reuses its collection.
            var profileContentGroups = _databaseRegistry.GetAllIdentifiables().Where(ContentGroup.IsMachineProfile);
            foreach (var profileContentGroup in profileContentGroups)
            {
                var collection = _databaseRegistry.GetOrOpenCollection<MachineProfile>(profileContentGroup);
                // A null filter returns every document. For example, three profile collections
                // with one profile each yield a list of three. With a filter, only matches from
                // each collection are appended, so the result may be empty.
                var profiles = filter is null ? await collection.FindAllAsync() : await collection.FindAsync(filter);
                machineProfiles.AddRange(profiles);
            }
            return machineProfiles;
        }

        /// <inheritdoc />
        public async Task<MachineProfile> GetOneById(string id)
        {
            // Single throws if the collection has zero documents or more than one. Callers must
            // supply the id of an existing profile.
            return (await _databaseRegistry.GetOrOpenCollection<MachineProfile>(ContentGroup.GetMachineProfile(id)).FindAllAsync().ConfigureAwait(false)).Single();
        }

        /// <inheritdoc />
        public async Task DeleteMachineProfile(MachineProfile pObject)
        {
            try
            {
                // The profile's collection and its app filter element collection are both deleted
                // by id. This happens before the stored profile is reassigned, so the deleted
                // profile is no longer among the candidates.
                _databaseRegistry.Delete(ContentGroup.GetMachineProfile(pObject.id));
                _databaseRegistry.Delete(ContentGroup.GetAppFilterElement(pObject.id));
                if (_propertyService.LoadProfiles().Equals(pObject.id))
                {
                    // The first remaining profile becomes the stored one. When none remain,
                    // profile is null and a null id is stored.
                    var profile = await GetMachineProfiles() is { } profiles
                        ? profiles!.FirstOrDefault()
                        : null;
                    await _propertyService.StoreProfiles(profile?.id);
                }
                // Observation stops only after the records and the stored property have been
                // handled. An exception earlier in the try block skips it.
                await _machineProfileObservationService.StopObserving(pObject);
            }
            catch (Exception ex)
            {
                _logger.LogError("Error : {now} || Error occured in DeleteMachineProfile, ProfileService || Error-Message: {message} || Stacktrace: {stackTrace}", DateTime.Now, ex.Message, ex.StackTrace);
                _reportService.SendCrashReport(ex, new Dictionary<string, string>()
                { { "where", "ProfileService" }, { "object", pObject?.id }, { "method", "DeleteMachineProfile" } });
            }
        }

        /// <inheritdoc />
        public async Task StartObservingAllProfiles()
        {
            var profiles = await GetMachineProfiles().ConfigureAwait(false);
            // Select is lazy, so no observation starts here. Task.WhenAll enumerates the sequence,
            // calling Observe once per profile.
            var machineProfileObservations = profiles.Select(_machineProfileObservationService.Observe);
            // All observations run concurrently. The returned task completes when every one has
            // finished, and any failure surfaces to the caller.
            await Task.WhenAll(machineProfileObservations).ConfigureAwait(false);
        }
    }
}
