/*
 * Converts the flight parameter of stored spread settings from feet to meters, once, for installs
 * upgraded from app version 1.3.12 or earlier. Only diaries belonging to machine profiles of type
 * ZATS are touched. The conversion is applied to each diary's initial spread setting and to each
 * mobile test kit test, and then the diary is saved. A persisted bool flag records completion so
 * that later starts skip the work. Per-diary failures are reported and do not stop the run.
 */
using System;
using System.Threading.Tasks;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.DataMigrationInterfaces;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using Unit_Conversion.DependencyServices.ServiceInterfaces;
using MongoDB.Bson;
using Xamarin.Essentials.Interfaces;
using System.Collections.Generic;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;

namespace SpreaderToolbox.Services.DataMigration
{
    public class DataMigrationService : IDataMigrationService
    {
        private readonly IMachineProfileRepository _machineProfileRepository;
        private readonly IDiaryService diaryService;
        private readonly IUnitConverterService unitConverterService;
        private readonly IVersionTracking versionTracking;
        private readonly IPropertyService propertyService;
        private readonly IReportService reportService;

        public DataMigrationService(IMachineProfileRepository machineProfileRepository, IDiaryService diaryService, IUnitConverterService unitConverterService, IVersionTracking versionTracking, IPropertyService propertyService, IReportService reportService)
        {
            _machineProfileRepository = machineProfileRepository;
            this.diaryService = diaryService;
            this.unitConverterService = unitConverterService;
            this.versionTracking = versionTracking;
            this.propertyService = propertyService;
            this.reportService = reportService;
        }

        public async Task MigrateImperialSpreadSettings()
        {
            // The same key is written at the end of the migration; once it is true, the method
            // returns immediately.
            bool hasAlreadyBeenSwitched = propertyService.LoadBoolValue("imperial_diary_migration");

            // An empty previous version means there was no earlier install, so there is no stored
            // data to convert.
            if (string.IsNullOrEmpty(versionTracking.PreviousVersion) || hasAlreadyBeenSwitched)
            {
                return;
            }

            Version previousVersion = new Version(versionTracking.PreviousVersion);
            // Matches any 1.x version up to and including 1.3.12. For example, 1.2.40 and 1.3.12
            // match, while 1.3.13 and 1.4.0 do not. A two-part string such as "1.3" parses with
            // Build -1 and so also matches.
            if (previousVersion.Major == 1 && (previousVersion.Minor < 3 || (previousVersion.Minor == 3 && previousVersion.Build <= 12))) //migration for versions before and including feet update
            {     
                reportService.TrackAnalyticsEvent("Imperial Diary Migration", null);
                foreach (var profile in await _machineProfileRepository.GetMachineProfiles(x => x.spreader.settingsMachineType.Equals("ZATS", StringComparison.OrdinalIgnoreCase)))
                {
                    // Any failure below is confined to this diary. A null flight parameter makes
                    // its cast throw, and then UpdateDiary is skipped for the whole diary, even if
                    // some values were already converted in memory.
                    foreach (var diary in diaryService.GetDiaries(x => x.machineProfile.id.Equals(profile.id), false))
                    {
                        try
                        {
                            //migrate initial spreadsetting
                            diary.initialSpreadSetting.normalSpreading.flightParameter = unitConverterService.ConvertFeetToMeters((double)diary.initialSpreadSetting.normalSpreading.flightParameter!);

                            //migrate mobileSpreadsettings
                            if (diary.mobileTestKitTests != null)
                            {
                                foreach (var mobileTestKitTest in diary.mobileTestKitTests)
                                {
                                    mobileTestKitTest.SpreadSetting.normalSpreading.flightParameter = unitConverterService.ConvertFeetToMeters((double)mobileTestKitTest.SpreadSetting.normalSpreading.flightParameter!);
                                }
                            }

                            //apply changes
                            diaryService.UpdateDiary(diary);
                        }
                        catch (Exception e)
                        {
                            // Tags the crash report with the diary id so the unconverted diary can
                            // be identified.
                            var properties = new Dictionary<string, string>();
                            properties.Add("diary_migration_imperial", "Error on migrating diary");
                            properties.Add("diary_id", diary.id);

                            reportService.SendCrashReport(e, properties);

                        }
                    }
                }

                // Set after the loops even if some diaries failed, so failed diaries are not
                // retried on later starts. If the profile query itself throws, this line is never
                // reached and the migration runs again next time.
                await propertyService.StoreBoolValue("imperial_diary_migration", true);
            }
        }


    }
}
