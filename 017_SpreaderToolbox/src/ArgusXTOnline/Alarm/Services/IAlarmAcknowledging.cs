/*
 * A receiver of alarm acknowledgements; implementations raise Received with the message passed to
 * AcknowledgeAlarmMask.
 */
using Selviria.IoM.AppFramework.Core.InterfaceTemplates;
using SpreaderToolbox.ArgusXTOnline.Alarm.Models;
using SpreaderToolbox.ArgusXTOnline.Communication.Models;

namespace SpreaderToolbox.ArgusXTOnline.Alarm.Services;

public interface IAlarmAcknowledging : IReceiver<AcknowledgeAlarmEventArgs>
{
    #region Methods

    void AcknowledgeAlarmMask(AlarmMessageValue alarm);

    #endregion
}
