/*
 * Checkbox variant of the shared checkbox/radio view model that toggles its own selection whenever
 * its command runs.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.ViewModels.CheckboxAndRadio
{
    public sealed class CheckboxViewModel : CheckboxAndRadioViewModel, ICheckboxViewModel
    {
        public CheckboxViewModel(string title,
            bool hasDivider = false,
            CheckboxOrRadioOrientation orientation = CheckboxOrRadioOrientation.LEADING,
            ImageSource trailingImageSource = null,
            ImageSource leadingImageSource = null) : base(title, hasDivider, orientation, trailingImageSource,
            leadingImageSource)
        {
            // Each execution of ToggledCommand calls OnToggled, so tapping twice returns
            // IsSelected to its starting value.
            ToggledCommand = new Command(OnToggled);
        }

        private void OnToggled()
        {
            IsSelected = !IsSelected;
        }
    }
}
