/*
 * Decides whether the user must update the app and shows the matching dialog. A check compares the
 * installed and store versions. When the store's major or minor number is higher, it asks the
 * server about compatibility and saves a deadline record as JSON in preferences. The record's
 * deadline and last-shown time choose a daily, every-start or blocking dialog. Once a check has
 * finished, each app resume re-reads the record and shows the blocking alert if it is due.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Core.Lifecycle;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Nito.AsyncEx;
using Xamarin.Essentials.Interfaces;
using Plugin.LatestVersion.Abstractions;
using Prism.Services;
using SpreaderToolbox.Models.Intern.MandatoryUpdate;
using SpreaderToolbox.Resx;

namespace SpreaderToolbox.MandatoryUpdates {
  public sealed class MandatoryUpdateService : IMandatoryUpdateService, IObserver<AppLifecycleEvent> {
    private const string LOG_TAG = "MandatoryUpdate";

    /// <summary>
    /// Preferences key for the serialized MandatoryUpdateInfo. It is removed when no update is
    /// needed or the running version differs from the stored one.
    /// </summary>
    internal const string UPDATE_UNTIL_KEY = "mandatory_update_until_key";

    /// <summary>
    /// Grace period from the first detection of an update to the install deadline.
    /// </summary>
    private static readonly TimeSpan UPDATE_UNTIL_TIME = TimeSpan.FromDays(15);

    /// <summary>
    /// Window before the deadline in which the mode becomes APPSTART. With the 15-day period, days
    /// 0–9 are daily and day 10 onward is every start.
    /// </summary>
    private static readonly TimeSpan SHOW_UPDATE_HINT_ALWAYS = TimeSpan.FromDays(5);

    private readonly ILatestVersion _latestVersion;

    private readonly IMainThread _mainThread;

    private readonly IMandatoryUpdateRestService _mandatoryUpdateRestService;

    private readonly IPageDialogService _pageDialogService;

    private readonly IPreferences _preferences;

    private readonly IVersionTracking _versionTracking;

    private readonly IAppLifecycleService _appLifecycleService;

    private readonly ILogger _logger;

    /// <summary>
    /// Replaced on each successful check, so only one subscription is active.
    /// </summary>
    private IDisposable _appLifecycleSubscription;

    public MandatoryUpdateService(
      IVersionTracking versionTracking,
      ILatestVersion latestVersion,
      IPageDialogService pageDialogService,
      IMainThread mainThread,
      IPreferences preferences,
      IMandatoryUpdateRestService mandatoryUpdateRestService,
      ILoggerFactory loggerFactory,
      IAppLifecycleService appLifecycleService
    ) {
      _versionTracking = versionTracking;
      _latestVersion = latestVersion;
      _pageDialogService = pageDialogService;
      _mainThread = mainThread;
      _preferences = preferences;
      _mandatoryUpdateRestService = mandatoryUpdateRestService;
      _appLifecycleService = appLifecycleService;

      _logger = loggerFactory.CreateLogger(LOG_TAG);

      _versionTracking.Track();
    }

    /// <summary>
    /// Set only after a check completes without an exception. Resume events are ignored until then.
    /// </summary>
    public bool IsInitialized { get; private set; }

    /// <summary>
    /// sets an persisted state. Initializes an intended check. Should only be met for a good timing
    /// </summary>
    /// <returns><see cref="UpdateDialogMode"/> how the dialog should be shown.</returns>
    public async Task<UpdateDialogMode> RequestVersionCheckFromEndpointAndShowDialog(
      CancellationToken cancellationToken = default
    ) {
      try {
        var availableVersion = await _latestVersion.GetLatestVersionNumber().ConfigureAwait(false);
        // A null store version becomes an empty string, which Version rejects, so the catch below
        // returns NONE.
        var storeVersion = new Version(availableVersion ?? string.Empty);
        var installedVersion = new Version(_versionTracking.CurrentVersion);

        // Patch-only differences are ignored: installed 1.2.5 against store 1.2.9 needs no update,
        // while 1.2.5 against 1.3.0, or 1.9 against 2.0, does.
        var updateNeeded = installedVersion < storeVersion
                           && (storeVersion.Major > installedVersion.Major
                               || storeVersion.Minor > installedVersion.Minor);

        _logger.LogDebug("versions {installedVersion} and {storeVersion}: update required={updateRequired}",
          installedVersion, storeVersion, updateNeeded);

        UpdateDialogMode mode;
        if (updateNeeded) {
          mode = await HandleUpdateRequired(installedVersion, storeVersion, cancellationToken).ConfigureAwait(false);
        }
        else {
          // With no update needed, any saved deadline is cleared, so a later update starts a fresh
          // grace period.
          _preferences.Remove(UPDATE_UNTIL_KEY);
          mode = UpdateDialogMode.NONE;
        }

        // Disposing first keeps repeated checks from stacking lifecycle subscriptions.
        _appLifecycleSubscription?.Dispose();
        _appLifecycleSubscription = _appLifecycleService.Subscribe(this);

        IsInitialized = true;
        return mode;
      }
      catch (Exception e) {
        _logger.LogError(e, "Exception during RequestVersionCheckFromEndpointAndShowDialog");
        return UpdateDialogMode.NONE;
      }
    }

    /// <summary>
    /// Meant for the start of the app to be called. shows a blocking dialog to the user in a case
    /// </summary>
    public async Task CheckPersistedVersionAndShowDialog() {
      _logger.LogDebug("checking for blocked ui");

      var updateUntil = await GetMandatoryUpdateInfo().ConfigureAwait(false);
      // Nothing saved means no update was pending at the last check.
      if (updateUntil == null) {
        _logger.LogDebug("no update information");
        return;
      }

      var installedVersion = _versionTracking.CurrentVersion;

      _logger.LogDebug("installedVersion={installedVersion}; updateUntil.Version={updateUntilVersion}",
        installedVersion, updateUntil.Version);

      // The running version differs from the stored one, so the record is stale and is dropped.
      if (installedVersion != updateUntil.Version) {
        _preferences.Remove(UPDATE_UNTIL_KEY);
        _logger.LogDebug("version was updated. Entry will be deleted.");
        return;
      }

      var dialogMode = GetDialogDisplayMode(updateUntil);

      // On start and resume only the blocking case is shown. Daily and every-start hints come only
      // from the endpoint check.
      if (dialogMode == UpdateDialogMode.BLOCKING) {
        _logger.LogDebug("UI mode is blocking. UpdateUntil.Date={hasToBeInstalledUntil}", updateUntil.HasToBeInstalledUntil);
        await ShowBlockingAlert().ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Handles the information coming back from the endpoint.
    /// </summary>
    /// <param name="installedVersion">currently installed <see cref="Version"/></param>
    /// <param name="storeVersion">the version as it is available in the store</param>
    /// <param name="cancellationToken">a token to cancel the request from outside</param>
    /// <returns><see cref="UpdateDialogMode"/> how the dialog should be shown.</returns>
    private async Task<UpdateDialogMode> HandleUpdateRequired(
      Version installedVersion,
      Version storeVersion,
      CancellationToken cancellationToken
    ) {
      // Starts as true, so a failed compatibility request counts as compatible and can still lead
      // to blocking after the deadline.
      var isCompatible = true;
      try {
        isCompatible = await _mandatoryUpdateRestService.AreVersionsCompatible(
          installedVersion,
          storeVersion,
          cancellationToken
        ).ConfigureAwait(false);
      }
      catch (Exception e) {
        _logger.LogError(e, "Exception during check of versions compatible");
      }

      var updateUntil = await GetMandatoryUpdateInfo().ConfigureAwait(false);

      // An existing record for the same installed version is reused and keeps its deadline.
      // Otherwise a new record starts the 15-day period.
      if (updateUntil == null || updateUntil.Version != installedVersion.ToString())
        updateUntil = await CreateAndSaveMandatoryUpdateInfo(
          installedVersion,
          isCompatible
        ).ConfigureAwait(false);

      var dialogMode = GetDialogDisplayMode(updateUntil);
      var showDialog = dialogMode != UpdateDialogMode.NONE;

      // Daily mode shows the dialog once per calendar day: last shown yesterday at 23:00 and now
      // 08:00 gives different dates, so it shows.
      if (dialogMode == UpdateDialogMode.DAILY)
        showDialog = updateUntil.LastTimeDialogShown == null
                     || updateUntil.LastTimeDialogShown.Value.Date < DateTimeOffset.Now.Date;

      _logger.LogDebug("showDialog={showDialog}; LastTimeShown={lastTimeDialogShown}; HasToBeInstalledUntil={hasToBeInstalledUntil}; now={now}", showDialog, updateUntil.LastTimeDialogShown, updateUntil.HasToBeInstalledUntil, DateTimeOffset.Now);
      if (!showDialog)
        return dialogMode;

      // The show time is saved before the dialog waits for the user's answer.
      updateUntil.LastTimeDialogShown = DateTimeOffset.Now;
      await SaveMandatoryUpdateInfo(updateUntil).ConfigureAwait(false);

      if (dialogMode == UpdateDialogMode.BLOCKING)
        await ShowBlockingAlert();
      else
        await ShowVersionInfoDialog(isCompatible, updateUntil.HasToBeInstalledUntil);

      return dialogMode;
    }

    /// <summary>
    /// Evaluates the dialog mode by the given update info
    /// </summary>
    /// <param name="mandatoryUpdateInfo"><see cref="MandatoryUpdateInfo"/> to check</param>
    private UpdateDialogMode GetDialogDisplayMode(MandatoryUpdateInfo mandatoryUpdateInfo) {
      // Blocking needs both a passed deadline and compatibility. An incompatible pair past its
      // deadline falls through to APPSTART, since the next test is then also true.
      if (mandatoryUpdateInfo.HasToBeInstalledUntil <= DateTimeOffset.Now && mandatoryUpdateInfo.IsCompatible) {
        _logger.LogDebug("next mode is blocking");
        return UpdateDialogMode.BLOCKING;
      }

      // A deadline on day 15 minus 5 days gives day 10, so from day 10 the hint shows on every
      // start.
      if (mandatoryUpdateInfo.HasToBeInstalledUntil - SHOW_UPDATE_HINT_ALWAYS <= DateTimeOffset.Now) {
        _logger.LogDebug("next mode is always: {remaining}", mandatoryUpdateInfo.HasToBeInstalledUntil - SHOW_UPDATE_HINT_ALWAYS);
        return UpdateDialogMode.APPSTART;
      }

      _logger.LogDebug("next mode is daily");
      return UpdateDialogMode.DAILY;
    }

    /// <summary>
    /// Reads the record on a pool thread. An empty or whitespace value means there is no record and
    /// yields null.
    /// </summary>
    private Task<MandatoryUpdateInfo> GetMandatoryUpdateInfo() => Task.Run(() => {
      var value = _preferences.Get(UPDATE_UNTIL_KEY, string.Empty);
      return string.IsNullOrWhiteSpace(value)
        ? null
        : JsonConvert.DeserializeObject<MandatoryUpdateInfo>(value);
    });

    private Task SaveMandatoryUpdateInfo(
      MandatoryUpdateInfo mandatoryUpdateInfo
    ) => Task.Run(() => {
      var json = JsonConvert.SerializeObject(mandatoryUpdateInfo);
      _preferences.Set(UPDATE_UNTIL_KEY, json);
      _logger.LogDebug("saved: {json}", json);
    });

    private async Task<MandatoryUpdateInfo> CreateAndSaveMandatoryUpdateInfo(
      Version installedVersion,
      bool isCompatible
    ) {
      // LastTimeDialogShown starts null, so the first daily check shows the dialog at once.
      var mandatoryUpdateInfo = new MandatoryUpdateInfo {
        Version                = installedVersion.ToString(),
        HasToBeInstalledUntil  = DateTimeOffset.Now.Add(UPDATE_UNTIL_TIME),
        LastTimeDialogShown    = null,
        IsCompatible           = isCompatible
      };

      await SaveMandatoryUpdateInfo(mandatoryUpdateInfo).ConfigureAwait(false);

      return mandatoryUpdateInfo;
    }

    private async Task ShowVersionInfoDialog(bool isCompatible, DateTimeOffset updateUntil) {
      // A compatible pair gets the mandatory-update text with the deadline as a short date and two
      // buttons. An incompatible pair gets the compatibility text and an empty cancel label.
      var title = isCompatible
        ? AppResources.MandatoryUpdateDialogTitle
        : AppResources.VersionCompatibilityDialogTitle;

      var message = isCompatible
        ? string.Format(
          AppResources.MandatoryUpdateDialogMessage,
          updateUntil.ToString("d", CultureInfo.CurrentCulture)
        )
        : AppResources.VersionCompatibilityDialogMessage;

      var cancelButtonText = isCompatible
        ? AppResources.VersionCompatibilityDialogCancel
        : string.Empty;

      var okButtonText = isCompatible
        ? AppResources.VersionCompatibilityDialogOK
        : AppResources.DisplayAlertOk;

      // The dialog runs on the main thread. The store opens only for a compatible pair when the
      // user picks the OK button.
      await _mainThread.InvokeOnMainThreadAsync(async () => {
        var proceedUpdate = await _pageDialogService.DisplayAlertAsync(
          title,
          message,
          okButtonText,
          cancelButtonText
        ).ConfigureAwait(false);

        if (isCompatible && proceedUpdate)
          await _latestVersion.OpenAppInStore().ConfigureAwait(false);
      });
    }

    /// <summary>
    /// Has a single button. After the alert is dismissed the store opens, and the alert comes back
    /// on the next resume while the record stays blocking.
    /// </summary>
    private async Task ShowBlockingAlert() {
      await _mainThread.InvokeOnMainThreadAsync(async () => {
        await _pageDialogService.DisplayAlertAsync(
          AppResources.VersionCompatibilityDialogTitle,
          AppResources.VersionCompatibilityBlockingDialogMessage,
          AppResources.VersionCompatibilityDialogOK
        );

        await _latestVersion.OpenAppInStore().ConfigureAwait(false);
      });
    }

    /// <summary>
    /// Completion and errors of the lifecycle stream are ignored.
    /// </summary>
    public void OnCompleted() { }

    public void OnError(Exception error) { }

    public void OnNext(AppLifecycleEvent value) {
      // Only a resume after a completed check starts the re-check, which is not awaited.
      if (IsInitialized && value == AppLifecycleEvent.RESUME)
        CheckPersistedVersionAndShowDialog().Ignore();
    }
  }
}
