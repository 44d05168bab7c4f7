/*
 * Downloads a machine's diaries from the backend, picks the machine profile to use and records it
 * locally. DownloadMachineProfile first runs LoadAllDiaries, which fetches the machine's diary
 * list, sorts it newest first, inserts each diary not yet stored and raises DownloadProgress
 * before each one. DetectMachineProfile then asks for the active diary, stores its id and takes
 * that diary's profile, or the newest diary's profile as a fallback. The profile is inserted into
 * the repository only if no local profile already has the same machine number, and the id that
 * ends up in use is stored through the property service.
 */
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Core.Logging;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Microsoft.Extensions.Logging;
using SpreaderToolbox.API;
using SpreaderToolbox.API.Definitions;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.Synchronization.Entities;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
namespace SpreaderToolbox.Services
{
    /// <inheritdoc cref="IDownloadMachineProfileService" />
    public class DownloadMachineProfileService : IDownloadMachineProfileService
    {
        /// <summary>
        /// Created once in the constructor from the API factory and shared by every backend call in
        /// this class.
        /// </summary>
        private readonly ISelmeRoApi selmeRoApi;
        private readonly IMachineProfileRepository _machineProfileRepository;
        private readonly IDiaryService diaryService;
        private readonly IPropertyService propertyService;
        private readonly ILogger logger;

        /// <inheritdoc />
        public event EventHandler<DownloadProgressEventArgs> DownloadProgress;

        /// <summary>Creates a new instance of the <see cref="DownloadMachineProfileService" /> class.</summary>
        /// <param name="apiFactory">The API factory used to create a <see cref="ISelmeRoApi" />.</param>
        /// <param name="machineProfileRepository">The machine profile repository.</param>
        /// <param name="diaryService">The diary service.</param>
        /// <param name="propertyService">The property service.</param>
        /// <param name="loggerFactory">The logger factory.</param>
        public DownloadMachineProfileService(IApiFactory apiFactory, IMachineProfileRepository machineProfileRepository, IDiaryService diaryService, IPropertyService propertyService, ILoggerFactory loggerFactory)
        {
            _machineProfileRepository = machineProfileRepository;
            this.diaryService = diaryService;
            this.propertyService = propertyService;
            selmeRoApi = apiFactory.Create<ISelmeRoApi>();
            logger = loggerFactory.CreateLogger(this);
        }

        /// <summary>
        /// Expects a non-empty diaries list sorted newest first, which DownloadMachineProfile
        /// guarantees before calling, so the First() fallbacks cannot run on an empty list.
        /// </summary>
        private async Task<MachineProfile> DetectMachineProfile(MachineNumber machineNumber, global::System.Collections.Generic.IList<Diary> diaries, CancellationToken cancellationToken)
        {
            try
            {
                logger.LogDebug("checking active diary for machine number {machineNumber}", machineNumber);
                var activeDiaryResponse = await selmeRoApi.GetActiveDiary((string)machineNumber, cancellationToken).ConfigureAwait(false);

                logger.LogDebug("active diary for machine {machineNumber} is {id}; activatedAt={date}; state={state}", machineNumber, activeDiaryResponse.DiaryId, activeDiaryResponse.ActivatedAt, activeDiaryResponse.DiaryState);
                // The active diary id is stored even when it does not match any diary in the list.
                await propertyService.StoreDiary(activeDiaryResponse.DiaryId).ConfigureAwait(false);

                // If the active diary is not in the list, or its profile is null, the newest
                // diary's profile is used: with diaries [B, A] and active id C, B's profile is
                // returned.
                return diaries.FirstOrDefault(d => d.id == activeDiaryResponse.DiaryId)?.machineProfile ?? diaries.First().machineProfile;
            }
            catch (Refit.ApiException)
            {
                return diaries.First().machineProfile;
            }
        }

        /// <inheritdoc />
        public async Task<bool> DownloadMachineProfile(MachineNumber machineNumber, CancellationToken cancellationToken = default)
        {
            try
            {
                var diaries = await LoadAllDiaries(machineNumber, cancellationToken).ConfigureAwait(false);
                // Null or no diaries means there is no profile to detect, so the download reports
                // false without touching the repository.
                if (diaries == null || diaries.Count == 0)
                {
                    return false;
                }

                var remoteMachineProfile = await DetectMachineProfile(machineNumber, diaries, cancellationToken).ConfigureAwait(false);

                // Invalid serial numbers are filtered out first so that the cast to MachineNumber
                // is only applied to valid values.
                var existingProfile = (await _machineProfileRepository.GetMachineProfiles().ConfigureAwait(false))
                    .Where(p => MachineNumber.IsValid(p.spreader.serialNumber))
                    .FirstOrDefault(p => (MachineNumber)p.spreader.serialNumber == machineNumber);
                // A local profile's id takes precedence, so an existing profile is kept rather
                // than replaced by the remote one.
                var profileId = existingProfile?.id ?? remoteMachineProfile.id;

                if (existingProfile == null)
                {
                    logger.LogDebug("machine profile {machineNumber} does not exist.", machineNumber);
                    await _machineProfileRepository.InsertProfile(remoteMachineProfile).ConfigureAwait(false);
                }

                await propertyService.StoreProfiles(profileId).ConfigureAwait(false);
            }
            catch (Refit.ApiException)
            {
                return false;
            }

            return true;
        }

        private async Task<global::System.Collections.Generic.IList<Diary>> LoadAllDiaries(MachineNumber machineNumber, CancellationToken cancellationToken)
        {
            logger.LogDebug("inserting all diaries from backend for {machineNumber}", machineNumber);
            var diaryReferenceIds = await selmeRoApi.GetAllDiariesByMachine((string)machineNumber, cancellationToken).ConfigureAwait(false);
            // Newest first, so index 0 is the fallback profile source in DetectMachineProfile.
            var diaries = diaryReferenceIds.OrderByDescending(d => d.createdAt).ToList();
            // Example: 3 diaries give totalCount 4, and this loop reports steps 0/4, 1/4 and 2/4
            // before each diary.
            var totalCount = (uint)diaries.Count + 1; // diaries + all profiles
            uint currentStep = 0;

            foreach (var diary in diaries)
            {
                // Progress is raised before the existence check, so skipped diaries still advance
                // the step count.
                RaiseProgressChanged(currentStep++, totalCount);
                // Diaries already stored locally are not fetched again, which keeps repeat
                // downloads to one request per new diary.
                if (diaryService.GetDiary(diary.id) != null)
                {
                    logger.LogDebug("diary with id {diaryId} already exists", diary.id);
                    continue;
                }

                // Only diaries missing locally are fetched in full.
                var fullDiary = await selmeRoApi.GetDiary(diary.id, true, cancellationToken).ConfigureAwait(false);
                logger.LogDebug("inserting diary with id {diaryId}", diary.id);
                diaryService.InsertDiary(fullDiary);
            }

            return diaries;
        }

        /// <summary>
        /// The null-conditional invoke makes progress reporting a no-op when nobody has subscribed.
        /// </summary>
        private void RaiseProgressChanged(uint step, uint totalSteps)
        {
            DownloadProgress?.Invoke(this, new DownloadProgressEventArgs(step, totalSteps));
        }
    }
}
