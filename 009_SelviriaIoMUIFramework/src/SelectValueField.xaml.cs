/*
 * A text field that hands its setup and focus handling to a select-value view model taken from its
 * binding context.
 */
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.ViewModels.ItemSelection;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework
{
    public class SelectValueField : TextField
    {
        private ISelectValueFieldViewModel _viewModel;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            _viewModel = BindingContext.EnsureBindingContextOfType<ISelectValueFieldViewModel>();

            _viewModel?.Initialize().ThrowOnMainThread();
        }

        protected override void OnRequestFocus()
        {
            // Focus requests go to the view model instead of the base field, and nothing happens
            // while no view model is set.
            _viewModel?.HandleFocused().ThrowOnMainThread();
        }
    }
}
