/*
 * Code-behind for a Xamarin.Forms bottom sheet that caches its view model from the binding context
 * and forwards item taps to that view model's selection command.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Selviria.IoM.UIFramework.Attributes;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.ViewModels.ItemSelection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selviria.IoM.UIFramework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [ViewProvider(typeof(ISelectValueBottomSheetViewModel))]
    public partial class SelectValueBottomSheet
    {
        /// <summary>
        /// Null until a binding context arrives, then reassigned on every change.
        /// </summary>
        private ISelectValueBottomSheetViewModel? _viewModel;
        
        public SelectValueBottomSheet()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            this._viewModel = this.BindingContext.EnsureBindingContextOfType<ISelectValueBottomSheetViewModel>();
        }

        private void OnItemTapped(object? sender, EventArgs e)
        {
            // The tapped view's own binding context is the item, and anything that is not a
            // SelectValueItemViewModel becomes null.
            var viewModel = ((View)sender!).BindingContext as SelectValueItemViewModel;

            // Taps are ignored while no view model is set, and Execute runs only when CanExecute
            // allows it.
            if (this._viewModel?.ValueSelectedCommand.CanExecute(viewModel) ?? false)
                this._viewModel.ValueSelectedCommand.Execute(viewModel);
        }
    }
}
