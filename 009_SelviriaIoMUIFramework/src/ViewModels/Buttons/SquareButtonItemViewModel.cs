/*
 * Button item that passes all of its arguments unchanged to ButtonItemViewModel; only its type
 * differs, and ButtonStyleTemplateSelector uses that type to choose the square templates.
 */
using Selviria.IoM.UIFramework.Enums;
using System.Windows.Input;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.ViewModels.Buttons
{
    public class SquareButtonItemViewModel : ButtonItemViewModel
    {
        public SquareButtonItemViewModel(string text, ImageSource icon = null, bool isEnabled = true, Button.ButtonContentLayout contentLayout = null,
     ICommand command = null, ButtonStyle buttonStyle = ButtonStyle.PRIMARY)
            : base(text, icon, isEnabled, contentLayout, command, buttonStyle) { }
    }
}
