/*
 * Tracks which diary is active on a spreader and raises ActiveDiaryChanged when that changes. The
 * state comes from two places. UpdateCurrentDiary pulls it from the backend API and checks it
 * against the local diary store. Between those pulls, diary-state MQTT messages relayed by the
 * machine profile observation service update it. Activating a diary is delegated to the spreading
 * process service, and the resulting state arrives later through those messages or a fresh pull.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Core;
using Microsoft.Extensions.Logging;
using SpreaderToolbox.API;
using SpreaderToolbox.API.Definitions;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.MQTT;
using SpreaderToolbox.MQTT.Diary;
using SpreaderToolbox.Services;
using SpreaderToolbox.Spreading.Models;

namespace SpreaderToolbox.Spreading;

public sealed class ActiveDiaryService : SafeDisposable, IActiveDiaryService
{
    private readonly ISpreadingProcessService spreadingProcessService;
    private readonly IMachineProfileObservationService machineProfileObservationService;
    private readonly IDiaryService diaryService;
    private readonly ILogger logger;

    private readonly API.Definitions.ISelmeRoApi api;
    private ActiveDiaryModel? activeDiary;
    public Action? ActiveDiaryChanged { get; set; }

    /// <summary>
    /// Most recent known active diary, or null when none is known.
    /// </summary>
    public ActiveDiaryModel? ActiveDiary
    {
        get => activeDiary;
        private set
        {
            // Assigns and notifies only when the value differs by Equals. While the current value
            // is null, the null-conditional yields null, which is not true, so any assignment,
            // null included, raises the event.
            if (activeDiary?.Equals(value) != true)
            {
                activeDiary = value;
                ActiveDiaryChanged?.Invoke();
            }
        }
    }

    public ActiveDiaryService(
        ISpreadingProcessService spreadingProcessService,
        IMachineProfileObservationService machineProfileObservationService,
        IApiFactory apiFactory,
        IDiaryService diaryService,
        ILoggerFactory loggerFactory)
    {
        this.spreadingProcessService = spreadingProcessService;
        this.machineProfileObservationService = machineProfileObservationService;
        this.diaryService = diaryService;
        api = apiFactory.Create<API.Definitions.ISelmeRoApi>();
        logger = loggerFactory.CreateLogger(nameof(ActiveDiaryService));
        // The handler stays attached until Dispose removes it.
        this.machineProfileObservationService.DiaryUpdateMessageReceived += DiaryUpdateMessageReceived;
    }

    public Task<CurrentSpreadProcessChange> SetActiveDiary(string machineNumber, string diaryId, CancellationToken cancellationToken = default)
    {
        return spreadingProcessService.SetCurrentSpreadProcess(machineNumber, diaryId, cancellationToken);
    }

    public async Task UpdateCurrentDiary(string machineNumber, CancellationToken cancellationToken = default)
    {
        await LoadActiveDiary(machineNumber, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// When the server's diary id has no local copy, the model is built with the caller's machine
    /// number and OFF. Otherwise it uses the server's machine number and is ACTIVE for
    /// DiaryState.Active, or STORED for anything else. On any exception a warning is logged and
    /// ActiveDiary keeps its previous value.
    /// </summary>
    private async Task LoadActiveDiary(string machineNumber, CancellationToken cancellationToken)
    {
        try
        {
            var activeDiaryState =
                await api.GetActiveDiary(machineNumber, cancellationToken).ConfigureAwait(false);
            var localDiary = diaryService.GetDiary(activeDiaryState.DiaryId);

            if (localDiary == null)
            {
                ActiveDiary = new ActiveDiaryModel(
                    machineNumber,
                    activeDiaryState.DiaryId,
                    ArgusXtState.OFF);
                return;
            }

            ActiveDiary = activeDiaryState.DiaryState == Selviria.SelmeRo.CommonTypes.Public.Toolbox.Enums.DiaryState.Active
                ? new ActiveDiaryModel(
                    activeDiaryState.MachineNumber,
                    activeDiaryState.DiaryId,
                    ArgusXtState.ACTIVE)
                : new ActiveDiaryModel(
                    activeDiaryState.MachineNumber,
                    activeDiaryState.DiaryId,
                    ArgusXtState.STORED);
        }
        catch (Exception exception)
        {
            logger.Log(LogLevel.Warning, $"{nameof(ActiveDiaryService)}: Can not {nameof(LoadActiveDiary)}. Failed with {exception.Message}.");
        }
    }

    /// <summary>
    /// For an activation with information "diary_activated_but_another_is_stored" or
    /// "diary_stored_on_backend" about the diary already held, the current model is kept. Otherwise
    /// "activate" and "diary_activated_on_backend" give ACTIVE, and any other information gives
    /// STORED.
    /// </summary>
    private void DiaryUpdateMessageReceived(Message<DiaryStateTopic, DiaryStatePayload> message)
    {
        var machineNumber = message.Topic.SpreaderIdentifier;
        var diaryId = message.Payload.DiaryId;
        if (message.Payload.Activated)
        {
            if (message.Payload.Information is "diary_activated_but_another_is_stored" or "diary_stored_on_backend"
                && ActiveDiary?.DiaryId == message.Payload.DiaryId)
            {
                return;
            }

            var state = ArgusXtState.STORED;
            if (message.Payload.Information is "activate" or "diary_activated_on_backend")
            {
                state = ArgusXtState.ACTIVE;
            }

            ActiveDiary = new ActiveDiaryModel(machineNumber, diaryId, state);
        }
        else
        {
            // A deactivation clears the model only for the same diary and only while it is not
            // STORED, so a stored diary survives deactivation messages.
            if (ActiveDiary != null && ActiveDiary.DiaryId == diaryId && ActiveDiary.State != ArgusXtState.STORED)
            {
                ActiveDiary = null;
            }
        }
    }

    protected override async void Dispose(bool disposing)
    {
        if (!disposing)
        {
            return;
        }

        // Detaches the handler before disposing the observation service, so no message arrives
        // through this instance once disposal has begun.
        machineProfileObservationService.DiaryUpdateMessageReceived -= DiaryUpdateMessageReceived;
        await machineProfileObservationService.DisposeAsync();
    }
}
