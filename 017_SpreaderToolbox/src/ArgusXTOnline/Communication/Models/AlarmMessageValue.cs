/*
 * Alarm codes stored as ushort; NONE is not zero, so default(AlarmMessageValue) names no member.
 */
namespace SpreaderToolbox.ArgusXTOnline.Communication.Models;

public enum AlarmMessageValue : ushort
{
    NONE = 0x3FFE,
    ANOMALY_IN_SPREADPATTERN = 0x141C
}
