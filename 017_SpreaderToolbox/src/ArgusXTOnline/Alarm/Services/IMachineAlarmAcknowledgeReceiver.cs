/*
 * Marker interface for alarm acknowledgements that come from machine signals.
 */
using SpreaderToolbox.ArgusXTOnline.Alarm.Models;
using SpreaderToolbox.ArgusXTOnline.Communication.Models;

namespace SpreaderToolbox.ArgusXTOnline.Alarm.Services;

public interface IMachineAlarmAcknowledgeReceiver : IAlarmAcknowledging
{

}
