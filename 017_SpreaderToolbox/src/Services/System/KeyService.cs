/*
 * Manages scanned share keys kept in a local key collection. New keys are inserted once as
 * unsynced records with a type, and the types "duengerempfehlung" and "konfiguration" can be
 * listed separately. CheckCustomerKeys sends a 20-character prefix of each stored key to a REST
 * validity check. For each key reported invalid, it notifies the user, removes the data tied to
 * that key and deletes the key record. Failures in the check and the deletions are logged under a
 * class tag rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Selviria.SelmeRo.CommonTypes.Public.Common.ShareKeyData;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using LiteDB;
using Xamarin.Forms.Internals;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.DependencyServices.RestInterfaces;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.Models.Intern;
using SpreaderToolbox.Models.Intern.EnhancedCommonTypes;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Synchronization.Data;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Services.System
{
	public class KeyService : IKeyService
	{
		private readonly IDatabaseRegistry databaseRegistry;
		private readonly ILegacySyncBridge syncService;
		private readonly ISyncRestService syncRestService;
		private readonly ILogger logger;
		private readonly INotificationManager notificationManager;
		private readonly IPropertyService propertyService;
		private readonly IAppFilterElementService appFilterElementService;
		private readonly IUserService userService;
		private readonly ISpreadSettingService spreadSettingService;
		private readonly IMachineTypeModelService machineTypeModelService;
		private readonly IDiaryService diaryService;
		private readonly IProfileService profileService;
		private readonly IGlobalStateService globalStateService;

		public KeyService(IDatabaseRegistry databaseRegistry, ILegacySyncBridge syncService, ISyncRestService syncRestService, ILogger logger, INotificationManager notificationManager, IPropertyService propertyService, IAppFilterElementService appFilterElementService, IUserService userService, ISpreadSettingService spreadSettingService, IMachineTypeModelService machineTypeModelService, IDiaryService diaryService, IProfileService profileService, IGlobalStateService globalStateService)
		{
			this.syncService = syncService;
			this.syncRestService = syncRestService;
			this.logger = logger;
			this.notificationManager = notificationManager;
			this.propertyService = propertyService;
			this.appFilterElementService = appFilterElementService;
			this.userService = userService;
			this.spreadSettingService = spreadSettingService;
			this.machineTypeModelService = machineTypeModelService;
			this.diaryService = diaryService;
			this.profileService = profileService;
			this.globalStateService = globalStateService;
			this.databaseRegistry = databaseRegistry;
		}

		/// <summary>
		/// Returns false without writing when a record with exactly the same key string already
		/// exists. Otherwise it stores a new record with a fresh GUID id, isSynced false and the
		/// local scan time, and returns true.
		/// </summary>
		public async Task<bool> StoreNewKey(string key, string type)
		{
			var shareKey = databaseRegistry.GetOrOpenCollection<KeyObject>(ContentGroup.Basic);

			var hasKey = await shareKey.ExistsAsync(x => x.key.Equals(key)).ConfigureAwait(false);

			if (hasKey)
			{
				return false;
			}

			var keyObject = new KeyObject
			{
				id = Guid.NewGuid().ToString(),
				key = key,
				isSynced = false,
				keyType = type,
				scannedAt = DateTime.Now
			};

			await shareKey.InsertAsync(keyObject).ConfigureAwait(false);
            return true;
        }

		/// <summary>
		/// Returns only records typed "duengerempfehlung"; records of any other type are returned
		/// neither here nor by GetConfigurationKeys.
		/// </summary>
		public Task<IEnumerable<KeyObject>> GetMaterialKeys()
		{
			var shareKey = databaseRegistry.GetOrOpenCollection<KeyObject>(ContentGroup.Basic);

			return shareKey.FindAsync(x => x.keyType.Equals("duengerempfehlung"), 0);
		}

		public Task<IEnumerable<KeyObject>> GetConfigurationKeys()
		{
			var shareKey = databaseRegistry.GetOrOpenCollection<KeyObject>(ContentGroup.Basic);

			return shareKey.FindAsync(x => x.keyType.Equals("konfiguration"), 0);
		}

		public async Task<List<string>> SyncKeys()
		{
			return new List<string>();
		}

		public async Task SyncConfigKey()
		{
		}

		/// <summary>
		/// Errors from the delete are logged and swallowed, so callers cannot tell from this method
		/// whether the record was removed.
		/// </summary>
		public async Task DeleteKeyById(string id)
		{
			try
			{
				await databaseRegistry.GetOrOpenCollection<KeyObject>(ContentGroup.Basic).DeleteAsync(id);
			}
			catch (Exception e)
			{
				logger.LogError(e,new Dictionary<string, string>{{ "class", "KeyService:DeleteKeyById" }});
			}
		}

		public async Task CheckCustomerKeys()
		{
			var shareKey = databaseRegistry.GetOrOpenCollection<KeyObject>(ContentGroup.Basic);

			var keyObjects = await shareKey.FindAllAsync().ConfigureAwait(false);
			var keyObjectList = keyObjects.ToArray();
			// With no stored keys there is nothing to check, so no REST call is made.
			if (keyObjectList.Count() == 0)
			{
				return;
			}

			var payload = new List<KeyDto>();

			foreach (var current in keyObjectList)
			{
				// Each stored key must have at least 20 characters. Substring(0, 20) throws on a
				// shorter key, and because this loop runs before the try block, that exception
				// reaches the caller.
				payload.Add(new KeyDto
				{
					dueTimestamp = current.validTimeStamp,
					publicKey = current.key.Substring(0, 20),
					userName = "mySpreader"
				});
			}

			try
			{
				// The service returns the keys judged invalid; null or an empty result leaves
				// every local record unchanged.
				var invalidKeys = await syncRestService.CheckValidityOfShareKey(payload);
				if ((invalidKeys != null) && invalidKeys.Any())
				{
					// One notification is scheduled per check, not one per invalid key.
					notificationManager.ScheduleNotification(AppResources.Hint, AppResources.KeyNotificationMessage);
					foreach (var key in invalidKeys)
					{
						// Returned values are matched by substring, so a sent prefix finds its
						// full stored key. If several keys contain it, the first one wins.
						var keyObject = keyObjectList?.Where(x => x.key.Contains(key)).FirstOrDefault();

						if (keyObject != null)
						{
							// A key of any other type skips the dependency clean-up, but its
							// record is still deleted below.
							switch (keyObject.keyType)
							{
								case "duengerempfehlung":
									await DeleteDependenciesOfDataSheetKeys(key).ConfigureAwait(false);
									break;
								case "konfiguration":
									await DeleteDependenciesOfMachineTypeKeys(key).ConfigureAwait(false);
									// Raised only for configuration keys, after their machine
									// types and related data have been removed.
									globalStateService.RaiseMachineQrDeleted();
									break;
							}
							await DeleteKeyById(keyObject.id).ConfigureAwait(false);
						}
					}
				}
			}
			catch (Exception e)
			{
				logger.LogError(e, new Dictionary<string, string> { { "class", "KeyService:CheckCustomerKeys" } });
			}
		}

		public async Task DeleteDependenciesOfDataSheetKeys(string pubKey)
		{
			try
			{
				var userId = propertyService.LoadSession().userId;
				var profilenIdList = propertyService.LoadProfiles();
				// Finds filter elements in the stored profiles whose shared keys contain the given
				// key, then deletes each spread setting they reference from the Basic group. An
				// error stops the remaining deletions and is only logged.
				var appFilterElements = await appFilterElementService.GetAppFilterElements(profilenIdList, filter: x => x.sharedKeys.Contains(pubKey)).ConfigureAwait(false);
				foreach (var appFilterElement in appFilterElements)
				{
					foreach (var spreadSettingID in appFilterElement.spreadSettingFilterElements.Select(x => x.SpreadSettingId))
					{
						await spreadSettingService.DeleteSpreadSetting(ContentGroup.Basic, spreadSettingID);
					}
				}
			}
			catch (Exception e)
			{
				logger.LogError(e, new Dictionary<string, string> { { "class", "KeyService:DeleteDependenciesOfDataSheetKeys" } });
			}
		}

		public async Task DeleteDependenciesOfMachineTypeKeys(string pubKey)
		{
			try
			{
				// Machine types are chosen when their SharedKeys contain the key. For each one,
				// the profiles of that type and the diaries pointing at those profiles are removed
				// before the machine type itself. Any error stops the remaining clean-up and is
				// only logged.
				var allMachineTypes = (await machineTypeModelService.GetAllMachineTypes().ConfigureAwait(false)).ToList();
				var machineTypes = allMachineTypes.Where(x => x.SharedKeys.Contains(pubKey));

				foreach (var machineType in machineTypes)
				{
					//delete effected machine profiles
					var machineProfileList = await profileService.GetMachineProfiles(p => p.spreader.machineType.Equals(machineType.machineType.type));

					// These ids are what the diary filter below uses to find diaries belonging to
					// the deleted profiles.
					var idList = machineProfileList.Select(p => p.id);

					// deleteProfiles
					machineProfileList.ForEach(p => profileService.DeleteMachineProfile(p));

					// delete related diaries
					diaryService.GetDiaries(d => idList.Contains(d.machineProfile.id)).ForEach(d => diaryService.DeleteDiary(d));

					//delete MachineType
					await machineTypeModelService.DeleteMachineTypeById(machineType.id).ConfigureAwait(false);
				}

			}
			catch (Exception e)
			{
				logger.LogError(e, new Dictionary<string, string> { { "class", "KeyService:DeleteDependenciesOfMachineTypeKeys" } });
			}
		}
	}
}
