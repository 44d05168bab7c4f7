/*
 * Selectable list entry with a name, icon and two flags; its setters raise no change
 * notifications.
 */
using Xamarin.Forms;

namespace SpreaderToolbox.Models.UI
{
    public class TerminalTypeItem
    {
        public string Name { get; set; }
        public ImageSource Icon { get; set; }
        public bool IsSelected { get; set; }
        public bool CanCalibrationAid { get; set; }
    }
}
