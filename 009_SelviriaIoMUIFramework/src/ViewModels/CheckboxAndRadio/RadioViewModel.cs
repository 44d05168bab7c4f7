/*
 * Radio variant that does not change its own selection when toggled; it reports itself to
 * ToggleChangedCommand and leaves the decision to whoever sets that command.
 */
using CommunityToolkit.Mvvm.Input;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.ViewModels.CheckboxAndRadio
{
    public sealed class RadioViewModel : CheckboxAndRadioViewModel, IRadioViewModel
    {
        public IRelayCommand<IRadioViewModel> ToggleChangedCommand { get; set; }

        public RadioViewModel(string title,
            bool hasDivider = false,
            CheckboxOrRadioOrientation orientation = CheckboxOrRadioOrientation.LEADING,
            ImageSource trailingImageSource = null) : base(title, hasDivider, orientation, trailingImageSource)
        {
            ToggledCommand = new Command(OnToggled);
        }

        private void OnToggled()
        {
            // If ToggleChangedCommand is unset, a toggle does nothing.
            ToggleChangedCommand?.Execute(this);
        }
    }
}
