/*
 * Names three choices for closing an overlay around a command's execution.
 */
namespace Selviria.IoM.UIFramework.Commands;
public enum OverlayCloseType
{
    DO_NOT_CLOSE,
    CLOSE_AFTER,
    CLOSE_BEFORE
}
