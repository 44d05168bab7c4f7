/*
 * Runs background syncing and a one-time data migration. Constructing the service starts two
 * repeating Xamarin.Forms timers, one for image sync and one for diary sync.
 * ReStructMachineProfile is guarded by a stored flag. It re-creates each machine profile with
 * workingWidth moved into workingWidths and maps each old id to its new id. It then deletes and
 * re-creates each diary, repointing it at the new profile id, giving it a fresh filter element id
 * and moving test-kit row values into col. Failures on single items are logged and that item is
 * deleted.
 */
using ILogger = Microsoft.Extensions.Logging.ILogger;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Core.Logging;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies;
using LiteDB;
using Microsoft.Extensions.Logging;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.Synchronization;
using SpreaderToolbox.Synchronization.Diaries;
using SpreaderToolbox.Synchronization.Entities.Diaries;
using SpreaderToolbox.Synchronization.Models;
using Xamarin.Forms;

namespace SpreaderToolbox.Services.StateServices
{
    public class ScheduleService : IScheduleService
    {
        private readonly IFileService fileService;
        private readonly IPropertyService propertyService;
        private readonly IMachineProfileRepository _machineProfileRepository;
        private readonly IDiaryEntitySynchronization _diarySynchronizationService;
        private readonly IDiaryService diaryService;
        private readonly ILogger logger;


        public ScheduleService(IFileService fileService, IPropertyService propertyService, IMachineProfileRepository machineProfileRepository, IDiaryEntitySynchronization diarySynchronizationService, ILoggerFactory loggerFactory)
        {
            this.fileService = fileService;
            this.propertyService = propertyService;
            _machineProfileRepository = machineProfileRepository;
            _diarySynchronizationService = diarySynchronizationService;
            this.logger = loggerFactory.CreateLogger(this);
            // Syncing starts as soon as the service is constructed, with no further call needed.
            StartTimer();

        }

        public async Task ReStructMachineProfile()
        {
            // Once the flag has been stored, later calls return at once.
            if (propertyService.LoadBoolValue("re_struct_mp"))
                return;
            try
            {
                var oldMachineProfiles = await _machineProfileRepository.GetMachineProfiles();
                var idPairing = new Dictionary<string, string>();
                var deletedIds = new List<string>();
                // A null profile list is treated as empty.
                foreach (var profile in oldMachineProfiles ?? new List<MachineProfile>())
                {
                    try
                    {
                        // Throwing sends null entries to the catch, which only logs them because
                        // there is nothing to delete.
                        if (profile == null)
                            throw new NullReferenceException("MachineProfile is Null");
                        if (profile.workingWidth != null)
                            profile.workingWidths = profile.workingWidth;
                        profile.workingWidth = null;
                        // The new profile is created before the old one is deleted, and its id is
                        // recorded for the diary pass. A repeated old id makes Add throw, and the
                        // catch then deletes the old profile and records its id.
                        var newProfile = await _machineProfileRepository.CreateProfile(profile);
                        idPairing.Add(profile.id, newProfile.id);
                        await _machineProfileRepository.DeleteMachineProfile(profile);

                    }
                    catch (Exception e)
                    {
                        logger.LogError(e.Message);
                        if (profile != null)
                        {
                            await _machineProfileRepository.DeleteMachineProfile(profile);
                            deletedIds.Add(profile.id);
                        }
                    }
                }

                var oldDiaries = diaryService.GetDiaries(null, true);
                foreach (var diary in oldDiaries ?? new List<Diary>())
                {
                    try
                    {
                        // Every diary is deleted first; those flagged deleted stop here, and the
                        // rest are re-created at the end with their rewritten content.
                        diaryService.DeleteDiary(diary);
                        if (diary.deleted == true)
                            continue;
                        if (diary.machineProfile != null)
                        {
                            // A profile id missing from the map, such as one whose migration
                            // failed, throws KeyNotFoundException; the catch then deletes the
                            // diary and records its id.
                            diary.machineProfile.id = idPairing[diary.machineProfile.id];
                            if (diary.machineProfile.workingWidth != null)
                                diary.machineProfile.workingWidths = diary.machineProfile.workingWidth;
                            diary.machineProfile.workingWidth = null;
                        }

                        if (diary.materialFavorite?.appFilterElement != null)
                        {
                            // Every migrated diary gets a new filter element id; a missing element
                            // is replaced by a new one named EasyMix.
                            diary.materialFavorite.appFilterElement.id = ObjectId.NewObjectId().ToString();
                        }
                        else
                        {
                            diary.materialFavorite.appFilterElement = new AppFilterElement()
                            { id = ObjectId.NewObjectId().ToString(), name = "EasyMix" };
                        }


                        foreach (var element in diary?.mobileTestKitTests ?? new List<HistoryElement>())
                            if (element?.MobileTestkitValues?.Count == 4)
                                foreach (var mobileTestKitValues in element?.MobileTestkitValues)
                                {
                                    mobileTestKitValues.col = mobileTestKitValues.row;
                                    mobileTestKitValues.row = 0;
                                }

                        diaryService.CreateDiary(diary);

                    }
                    catch (Exception e)
                    {
                        logger.LogError(e.Message);
                        if (diary != null)
                        {
                            diaryService.DeleteDiary(diary);
                            deletedIds.Add(diary.id);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.LogError(e.Message);
                //cannot complete the migration of existing Diaries
            }

            // Stored after the outer catch, so a migration that failed part-way is not attempted
            // again.
            propertyService.StoreBoolValue("re_struct_mp", true);
        }


        private void StartTimer()
        {
            // Returning true keeps each timer repeating: images sync every 5 minutes and diaries
            // every 2.
            Device.StartTimer(TimeSpan.FromMinutes(5), () =>
            {
                fileService.SyncEasyImage();
                return true;
            });
            Device.StartTimer(TimeSpan.FromMinutes(2), () =>
            {
                // Each tick creates a new context and passes that context's own cancellation token
                // to Perform.
                var context = DiarySynchronizationContext.Create();
                this.logger.LogDebug("triggering diary sync");
                _diarySynchronizationService.Perform(context, context.CancellationToken);
                return true;
            });
        }
    }
}
