/*
 * Icon-only button item that forwards everything to ButtonItemViewModel with empty text; its type
 * alone routes it to the circle templates in ButtonStyleTemplateSelector.
 */
using Selviria.IoM.UIFramework.Enums;
using System.Windows.Input;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.ViewModels.Buttons
{
    public class CircleButtonItemViewModel : ButtonItemViewModel
    {
        public CircleButtonItemViewModel(ImageSource icon, bool isEnabled = true, Button.ButtonContentLayout contentLayout = null,
    ICommand command = null, ButtonStyle buttonStyle = ButtonStyle.PRIMARY)
            : base(string.Empty, icon, isEnabled, contentLayout, command, buttonStyle) { }
    }
}
