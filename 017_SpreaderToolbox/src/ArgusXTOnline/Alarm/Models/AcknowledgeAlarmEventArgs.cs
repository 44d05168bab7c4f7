/*
 * Event data naming which alarm message was acknowledged, raised through the Received events of
 * the alarm services.
 */
using System;
using SpreaderToolbox.ArgusXTOnline.Communication.Models;

namespace SpreaderToolbox.ArgusXTOnline.Alarm.Models;

public class AcknowledgeAlarmEventArgs : EventArgs
{
    #region Constructor

    public AcknowledgeAlarmEventArgs(
        AlarmMessageValue alarm)
    {
        Alarm = alarm;
    }

    #endregion

    #region Properties

    public AlarmMessageValue Alarm { get; }

    #endregion
}
