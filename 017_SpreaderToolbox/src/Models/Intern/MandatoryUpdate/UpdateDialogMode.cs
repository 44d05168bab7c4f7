/*
 * Values are explicit: NONE -1, DAILY 0, APPSTART 1, BLOCKING 2. So default(UpdateDialogMode) is
 * DAILY, not NONE.
 */
namespace SpreaderToolbox.Models.Intern.MandatoryUpdate
{
    public enum UpdateDialogMode
    {
        NONE = -1, APPSTART = 1, DAILY = 0, BLOCKING = 2
    }
}   
