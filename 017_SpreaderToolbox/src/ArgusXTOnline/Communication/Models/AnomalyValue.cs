namespace SpreaderToolbox.ArgusXTOnline.Communication.Models;

/// <summary>
/// Byte-backed, and NONE is 0, so default(AnomalyValue) equals NONE.
/// </summary>
public enum AnomalyValue : byte
{
    NONE,
    TEMPORARY,
    PERMANENT,
    INACTIVE
}
