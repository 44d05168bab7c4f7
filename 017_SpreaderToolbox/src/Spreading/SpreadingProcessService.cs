/*
 * Drives diary commands for a spreader over MQTT. Activation and remote update each subscribe to
 * the diary's state topic, then publish a command, then wait for a matching reply until a timeout.
 * Each is combined with a diary entity synchronization and mapped to a CurrentSpreadProcessChange.
 * When the broker connection is down, both return DISCONNECTED before any synchronization or
 * publishing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MQTTnet.Protocol;
using SpreaderToolbox.MQTT;
using SpreaderToolbox.MQTT.Diary;
using SpreaderToolbox.MQTT.Subscriptions;
using SpreaderToolbox.Spreading.Models;
using SpreaderToolbox.Synchronization;
using SpreaderToolbox.Synchronization.Diaries;
using SpreaderToolbox.Synchronization.Entities.Diaries;

namespace SpreaderToolbox.Spreading;

public sealed class SpreadingProcessService : ISpreadingProcessService
{
    private readonly IMqttConnectionService _mqttConnection;
    private readonly IDiaryEntitySynchronization _diaryEntitySynchronization;
    /// <summary>
    /// Upper bounds on waiting for the spreader's reply, 10 seconds for activation and 15 for
    /// update. Once one runs out, the attempt counts as unacknowledged rather than failed.
    /// </summary>
    private static readonly TimeSpan TIMEOUT_ACTIVATION_RESPONSE = TimeSpan.FromSeconds(10);
    private static readonly TimeSpan TIMEOUT_UPDATE_RESPONSE = TimeSpan.FromSeconds(15);

    public SpreadingProcessService(
        IMqttConnectionService mqttConnection,
        IDiaryEntitySynchronization diaryEntitySynchronization)
    {
        _mqttConnection = mqttConnection;
        _diaryEntitySynchronization = diaryEntitySynchronization;
    }

    public async Task<CurrentSpreadProcessChange> SetCurrentSpreadProcess(string machineNumber, string diaryId, CancellationToken cancellationToken)
    {
        if (!_mqttConnection.IsConnected)
        {
            return CurrentSpreadProcessChange.DISCONNECTED;
        }

        // Synchronizes diaries before activating. The caller's token applies only to this step,
        // and the activation wait is bounded only by its own timeout.
        await _diaryEntitySynchronization.Perform(DiarySynchronizationContext.Create(), cancellationToken).ConfigureAwait(false);

        var response = await TryActivate(machineNumber, diaryId).ConfigureAwait(false);
        if (response == null)
        {
            return CurrentSpreadProcessChange.ACTIVATED_UNACKNOWLEDGED;
        }

        // A reply means acknowledged, and its Activated flag decides between
        // ACTIVATED_ACKNOWLEDGED and REJECTED.
        return response.Activated
            ? CurrentSpreadProcessChange.ACTIVATED_ACKNOWLEDGED
            : CurrentSpreadProcessChange.REJECTED;
    }

    private async Task<DiaryStatePayload?> TryActivate(string machineNumber, string diaryId)
    {
        var cts = new CancellationTokenSource(TIMEOUT_ACTIVATION_RESPONSE);
        // Only a reply whose information is "activate" completes the handle, and the timer token
        // cancels it after 10 seconds.
        var responseHandle = SubscriptionHandle<DiaryStatePayload>.Awaitable<DiaryStateTopic>(
            new DiaryStateTopic(machineNumber, diaryId),
            message => message.Payload.Information == "activate",
            cts.Token);

        try
        {
            // Subscribes before publishing so that a fast reply cannot arrive unobserved. The
            // await using releases the subscription when the method leaves, whether by reply or by
            // timeout.
            await using var _ = await _mqttConnection.Subscribe(responseHandle).ConfigureAwait(false);
            await _mqttConnection.Publish(ActivateCommandMessage(machineNumber, diaryId)).ConfigureAwait(false);
            return await responseHandle.Completion.ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
            // Timeout, surfaced as cancellation, becomes null, which the caller reports as
            // ACTIVATED_UNACKNOWLEDGED.
            return null;
        }
    }

    public async Task<CurrentSpreadProcessChange> UpdateCurrentSpreadProcess(string machineNumber, string diaryId, CancellationToken cancellationToken)
    {
        if (!_mqttConnection.IsConnected)
        {
            return CurrentSpreadProcessChange.DISCONNECTED;
        }

        // Unlike activation, the update runs first and synchronization follows, so the sync runs
        // after the spreader's reply or after the timeout.
        var response = await TryUpdate(machineNumber, diaryId, cancellationToken);

        await _diaryEntitySynchronization.Perform(DiarySynchronizationContext.Create(), cancellationToken).ConfigureAwait(false);
        // Checked after synchronizing: a cancelled caller gets NONE even when a reply arrived.
        if (cancellationToken.IsCancellationRequested)
        {
            return CurrentSpreadProcessChange.NONE;
        }

        if (response == null)
        {
            return CurrentSpreadProcessChange.SYNCED_UNACKNOWLEDGED;
        }

        // "remote_update_request_finished" gives SYNCED. The only other reply that completes the
        // wait is "update_failed", and it maps to NONE.
        return response.Information == "remote_update_request_finished"
            ? CurrentSpreadProcessChange.SYNCED
            : CurrentSpreadProcessChange.NONE;
    }

    private async Task<DiaryStatePayload?> TryUpdate(string machineNumber, string diaryId, CancellationToken cancellationToken)
    {
        var cts = new CancellationTokenSource(TIMEOUT_UPDATE_RESPONSE);
        // Ends the wait on whichever comes first, the caller's cancellation or the 15-second
        // timeout. Either case returns null below.
        var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, cts.Token);
        var responseHandle = SubscriptionHandle<DiaryStatePayload>.Awaitable<DiaryStateTopic>(
            new DiaryStateTopic(machineNumber, diaryId),
            message => message is { } && (message.Payload.Information == "remote_update_request_finished" || message.Payload.Information == "update_failed"),
            linkedCts.Token);

        try
        {
            await using var _ = await _mqttConnection.Subscribe(responseHandle).ConfigureAwait(false);
            await _mqttConnection.Publish(UpdateCommandMessage(machineNumber, diaryId)).ConfigureAwait(false);

            return await responseHandle.Completion.ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
            return null;
        }
    }

    private static Message<DiaryCommandTopic, DiaryCommandPayload> UpdateCommandMessage(string spreaderId, string diaryId)
    {
        var topic = new DiaryCommandTopic(spreaderId, diaryId);
        var payload = new DiaryCommandPayload(diaryId, "remote_update_request");
        // AtLeastOnce means the broker may deliver the command more than once.
        return Message.Create(topic, payload, MqttQualityOfServiceLevel.AtLeastOnce);
    }

    private static Message<DiaryCommandTopic, DiaryCommandPayload> ActivateCommandMessage(string spreaderId, string diaryId)
    {
        var topic = new DiaryCommandTopic(spreaderId, diaryId);
        var payload = new DiaryCommandPayload(diaryId, "activate");
        return Message.Create(topic, payload, MqttQualityOfServiceLevel.AtLeastOnce);
    }
}
