/*
 * Turns a scanned QR code into stored data. SetResult keeps the scan and marks the state
 * InProgress. EvaluateResult then classifies the text after the last '?' and, for data or service
 * sheets, calls SyncDataSheet. That method sends the key to the API and records it locally through
 * InsertKey. It then hands the returned package to the fertilizer setting service, whose result
 * becomes QrState. The service holds one scan and one state at a time.
 */
using Selviria.SelmeRo.CommonTypes.Public.Common.ShareKeyData;
using Selviria.SelmeRo.CommonTypes.Public.Toolbox.DTOs;
using LiteDB;
using LiteDB.Async;
using SpreaderToolbox.API;
using SpreaderToolbox.API.Definitions;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.QR.Enums;
using SpreaderToolbox.QR.Extensions;
using SpreaderToolbox.QR.Models;
using SpreaderToolbox.Synchronization.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using ZXing;

namespace SpreaderToolbox.QR.Services
{
    public class QrService : IQrService
    {
        private readonly IDatabaseRegistry databaseRegistry;
        private readonly IFertilizerSettingService fertilizerSettingService;
        private readonly ISelmeRoApi selmeRoApi;
        private readonly IReportService reportService;
        private readonly IPropertyService propertyService;

        /// <summary>
        /// Set only by SetResult. EvaluateResult reads it without a null check, so the two must be
        /// called in that order.
        /// </summary>
        private Result scanResult;
        private QrState qrState = QrState.Unknown;

        public QrService(IDatabaseRegistry databaseRegistry,
            IFertilizerSettingService fertilizerSettingService,
            IApiFactory apiFactory,
            IReportService reportService,
            IPropertyService propertyService)
        {
            this.databaseRegistry = databaseRegistry;
            this.fertilizerSettingService = fertilizerSettingService;
            this.selmeRoApi = apiFactory.Create<ISelmeRoApi>();
            this.reportService = reportService;
            this.propertyService = propertyService;
        }

        public QrState QrState
        {
            get => qrState;
            set => qrState = value;
        }

        public void SetResult(Result scanResult)
        {
            QrState = QrState.InProgress;
            this.scanResult = scanResult;
        }

        public async Task EvaluateResult()
        {
            var scannedString = this.scanResult.Text;

            // Split("?").Last() keeps the text after the last '?', or the whole text when there is
            // none; "a?b?c" gives "c". A "konfiguration" result matches no case and leaves QrState
            // unchanged.
            switch (scannedString.Split("?").Last().CheckStringForQrType())
            {
                case "duengerempfehlung":
                    // Only the first 20 characters of that segment are sent as the key; a shorter
                    // segment makes Substring throw.
                    bool success = await SyncDataSheet(scannedString.Split("?").Last().Substring(0, 20), "duengerempfehlung");
                    if (!success)
                        QrState = QrState.Error;
                    break;
                case "undefiniert":
                    IDictionary<string, string> errorPayload = new Dictionary<string, string>();
                    errorPayload.Add("qr_value", scannedString);
                    reportService.SendCrashReport(new Exception("Unknown QR code scanned"), errorPayload);
                    QrState = QrState.Error;
                    break;
            }
        }

        /// <summary>
        /// Returns whether the key was stored, not whether the settings were, so true can come with
        /// QrState Error from the fertilizer step. Exceptions from the API call are not caught
        /// here.
        /// </summary>
        public async Task<bool> SyncDataSheet(string payload, string keyType)
        {
            bool syncResult = false;

            // Requires an Ethernet, WiFi or Cellular connection profile. This checks only the
            // profile list, not whether the API can be reached.
            if (!Connectivity.ConnectionProfiles.Any(x => x.Equals(Xamarin.Essentials.ConnectionProfile.Ethernet) || x.Equals(Xamarin.Essentials.ConnectionProfile.WiFi) || x.Equals(Xamarin.Essentials.ConnectionProfile.Cellular)))
            {
                QrState = QrState.Error;
                reportService.SendCrashReport(new Exception("No valid internet connection detected for qr sync"));
                return false;
            }

            KeyInfo keyInfo = new KeyInfo()
            {
                publicKey = payload
            };

            var userSettings = propertyService.LoadUserSetting();

            // A missing country filter is sent as an empty list rather than null.
            var qrSync = new QrSyncDto()
            {
                KeyInfo = keyInfo,
                Countries = userSettings.CountryFilter ?? new List<string>()
            };

            var response = await selmeRoApi.RequestCustomQrDatasheetData(qrSync);

            syncResult = await InsertKey(response.Key, keyType);
            if (syncResult == true)
            {
                // Runs only after the key is stored, so settings are never saved for a key that
                // could not be recorded.
                QrState = await fertilizerSettingService.InsertFertilizerAndSettings(response.Value);
            }

            return syncResult;
        }

        /// <summary>
        /// Inserts a new record for an unknown public key or refreshes an existing one, keeping
        /// ScannedAt from the first scan. Any exception is reported and gives false.
        /// </summary>
        private async Task<bool> InsertKey(KeyDto keyDto, string keyType)
        {
            bool dbOperationResult = false;
            try
            {
                ILiteCollectionAsync<KeyObject> collection = databaseRegistry.GetOrOpenCollection<KeyObject>(SpreaderQrContentGroup.QrCustoms);

                var keyObject = await collection.FindOneAsync(x => x.Key.Equals(keyDto.publicKey));

                if (keyObject == null)
                {
                    var newKeyProps = new KeyObject()
                    {
                        Id = ObjectId.NewObjectId().ToString(),
                        IsSynced = true,
                        ScannedAt = DateTime.Now,
                        ValidTimeStamp = keyDto.dueTimestamp,
                        UpdatedAt = DateTime.Now,
                        Key = keyDto.publicKey,
                        KeyType = keyType
                    };

                    // InsertAsync returns the new document id; a non-null id counts as success.
                    dbOperationResult = await collection.InsertAsync(newKeyProps) != null ? true : false;
                }
                else
                {
                    keyObject.IsSynced = true;
                    keyObject.UpdatedAt = DateTime.Now;
                    keyObject.ValidTimeStamp = keyDto.dueTimestamp;

                    // UpdateAsync gives false when no document with this Id is found.
                    dbOperationResult = await collection.UpdateAsync(keyObject);
                }
            }
            catch (Exception ex)
            {
                var errorPayload = new Dictionary<string, string>();
                errorPayload.Add("key", keyDto?.publicKey);
                reportService.SendCrashReport(ex, errorPayload);
            }

            return dbOperationResult;
        }
    }
}
