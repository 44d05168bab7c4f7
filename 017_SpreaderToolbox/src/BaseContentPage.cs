using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Selviria.IoM.UIFramework;
using SpreaderToolbox.ViewModels;
using Xamarin.Forms;

namespace SpreaderToolbox
{
    /// <summary>
    /// Base page for the app: applies the shared background and forwards removal and back-button
    /// events to a BaseViewModel binding context.
    /// </summary>
    public class BaseContentPage : ContentPage
    {
        public BaseContentPage()
        {
            BackgroundColor = Colors.AppBackground;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // A null parent means the page has left the navigation stack; pages whose binding
            // context is not a BaseViewModel get no notification.
            if (Parent == null)
            {
                // The page we are navigating to is removed from the view stack -> call the callback method
                BaseViewModel viewModelToNotify = BindingContext as BaseViewModel;
                viewModelToNotify?.OnRemovedFromViewStack();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // The view model is notified first; the page itself never pops because true is always
            // returned.
            BaseViewModel viewModelToNotify = BindingContext as BaseViewModel;
            viewModelToNotify?.OnBackButtonPressed();

            // Android workaround: no matter what the callback methods do the result is
            // that the last page of the pops/navigation/modal stack is removed.
            // to prevent this we do not call the base method any more 
            // and return "true" or "false" directly here.

            return true;
        }
    }
}
