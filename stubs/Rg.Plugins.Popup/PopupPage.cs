// Stands in for Rg.Plugins.Popup.Pages.PopupPage (Rg.Plugins.Popup, not served): a page shown over
// the pages below it; Prism.Plugin.Popups puts it on the modal stack.
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://rotorgames.com", "Rg.Plugins.Popup.Pages")]

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
    }
}
