/*
 * Uploads one locally stored diary to the SelmeRo backend and then announces the change over MQTT.
 * Perform loads the diary by the entity id fixed at construction and posts it. Only after the post
 * completes does it call PublishMessage, which needs the context option "machine_number" to build
 * the topic and to tell whether this diary is the machine's active one.
 */
using Selviria.IoM.AppFramework.Core;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.Toolbox.Data;
using Microsoft.Extensions.Logging;
using MQTTnet.Protocol;
using SpreaderToolbox.API;
using SpreaderToolbox.API.Definitions;
using SpreaderToolbox.MQTT;
using SpreaderToolbox.MQTT.Diary;
using SpreaderToolbox.Synchronization;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Synchronization.Entities.Diaries.SelmeRoApi;

internal sealed class LocalToSelmeRoApiSynchronization : ISynchronization
{
    private readonly IEntityRepository<Diary> repository;
    private readonly EntityId entityId;
    private readonly IMqttConnectionService mqttConnectionService;
    private readonly IActiveDiaryRepository activeDiaryRepository;
    private readonly ILogger logger;
    private readonly ISelmeRoApi api;

    public LocalToSelmeRoApiSynchronization(IApiFactory apiFactory, IEntityRepository<Diary> repository,
        EntityId entityId, IMqttConnectionService mqttConnectionService, IActiveDiaryRepository activeDiaryRepository,
        ILoggerFactory loggerFactory)
    {
        this.repository = repository;
        this.entityId = entityId;
        this.mqttConnectionService = mqttConnectionService;
        this.activeDiaryRepository = activeDiaryRepository;
        logger = loggerFactory.CreateLogger("Sync");
        api = apiFactory.Create<ISelmeRoApi>();
    }

    public async Task Perform(IMutableContext context, CancellationToken cancellationToken = default)
    {
        var progress = context.CreatePartialProgressReporter();

        var diary = await repository.GetById(entityId)
            .ConfigureAwait(false);
        // Half progress is reported as soon as the load returns, before the null check, so a
        // missing diary still shows partial progress.
        progress.Report(PercentProgress.Half);

        if (diary == null)
        {
            logger.LogDebug("no diary found for entity id {id}", entityId);
            // With no local diary, nothing is posted and no message is published.
            return;
        }

        await api.PostDiary(diary, cancellationToken)
            .ConfigureAwait(false);

        // This line is reached only if PostDiary did not throw, so a failed upload sends no update
        // message.
        await PublishMessage(diary, context).ConfigureAwait(false);
    }

    public override string ToString() => "SelmeRoApi ← Local";

    private async Task PublishMessage(Diary diary, IMutableContext context)
    {
        // If the key is missing or holds a value of another type, publishing is skipped with a
        // warning. The diary has already been posted by then, so Perform still completes normally.
        if (!context.Options.TryGetValue("machine_number", out var obj) ||
            obj is not MachineNumber machineNumber)
        {
            logger.LogWarning("could not find key {key} in options of context or it is not of type {type}",
                "machine_number", typeof(MachineNumber));
            return;
        }

        var diaryId = diary.id;
        var activeDiary = await activeDiaryRepository.ForMachine(machineNumber)
            .ConfigureAwait(false);
        // True only when this diary is the one recorded as active for the machine. The
        // null-conditional lets a missing record be compared without throwing.
        var activated = diaryId == activeDiary?.DiaryId;

        var topic = new DiaryStateTopic((string)machineNumber, diaryId);
        var payload = new DiaryStatePayload(diaryId, activated, "updated");
        // With AtLeastOnce delivery, subscribers may receive the same state message more than
        // once.
        var message = Message.Create(topic, payload, MqttQualityOfServiceLevel.AtLeastOnce);

        logger.LogDebug("publishing update mqtt message for diary {diaryId}, machine number {machineNumber} and activated {activated}", 
            diaryId, machineNumber, activated);

        await mqttConnectionService.Publish(message).ConfigureAwait(false);
    }
}
