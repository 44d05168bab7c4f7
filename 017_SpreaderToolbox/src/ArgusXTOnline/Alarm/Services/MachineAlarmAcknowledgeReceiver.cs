/*
 * Turns machine signals into alarm acknowledgements. The constructor subscribes to the signal
 * source. OnSignalReceived keeps only signals with the acknowledged-alarm-mask descriptor that
 * carry the spread-pattern anomaly, and AcknowledgeAlarmMask raises Received with that message.
 * Dispose removes the subscription.
 */
using System;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Telemetry.Core.Values;
using SpreaderToolbox.ArgusXTOnline.Alarm.Models;
using SpreaderToolbox.ArgusXTOnline.Communication.Models;
using SpreaderToolbox.Services.Telemetry;

namespace SpreaderToolbox.ArgusXTOnline.Alarm.Services;

public class MachineAlarmAcknowledgeReceiver
    : SafeDisposable, IMachineAlarmAcknowledgeReceiver
{
    #region Fields

    private readonly ISignalSource _signalSource;

    #endregion

    #region Constructor

    public MachineAlarmAcknowledgeReceiver(
        ISignalSource signalSource)
    {
        _signalSource = signalSource;
        _signalSource.Received += OnSignalReceived;
    }

    #endregion

    #region Events

    public event EventHandler<AcknowledgeAlarmEventArgs> Received;

    #endregion

    #region Methods

    /// <summary>
    /// Public, so an acknowledgement can also be raised directly and not only from a signal.
    /// </summary>
    public void AcknowledgeAlarmMask(AlarmMessageValue alarm)
    {
        Received?.Invoke(this, new(alarm));
    }

    private void OnSignalReceived(object sender, SignalEventArgs e)
    {
        if (e.Descriptor !=
            SpreaderDescriptor.AlarmMaskIdOfAcknowledgedAlarm)
        {
            return;
        }

        // The signal value is read as an AlarmMessageValue; any other code, including NONE, is
        // dropped below.
        var alarm = e.Value.OfType<AlarmMessageValue>().Value;

        if (alarm != AlarmMessageValue.ANOMALY_IN_SPREADPATTERN)
        {
            return;
        }

        AcknowledgeAlarmMask(alarm);
    }

    protected override void Dispose(bool disposing)
    {
        _signalSource.Received -= OnSignalReceived;
    }

    #endregion
}
