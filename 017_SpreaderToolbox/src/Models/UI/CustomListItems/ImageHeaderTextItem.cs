/*
 * Plain data holder for a list row with a header, text, image and relative navigation path; it
 * raises no change notifications.
 */
using Xamarin.Forms;

namespace SpreaderToolbox.Models.UI.CustomListItems
{
    public class ImageHeaderTextItem
    {
        public string Header { get; set; }
        public bool TextIsFilled { get; set; }
        public string Text { get; set; }
        public ImageSource Image { get; set; }
        public string NavigationRelativePath { get; set; }
    }
}
