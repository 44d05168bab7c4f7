/*
 * Starts the slider view model's initialization each time a usable binding context arrives, and
 * cancels that work when the view is detached. One token source is shared between these two paths,
 * and init failures go to the view model's own handler.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.ViewModels.FeatureSlider;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selviria.IoM.UIFramework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeatureSliderView : ContentView
    {
        CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        IFeatureSliderViewModel viewModel;

        public FeatureSliderView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var viewModel = BindingContext.EnsureBindingContextOfType<IFeatureSliderViewModel>();

            if (viewModel is null)
                return;

            this.viewModel = viewModel;

            // A cancelled source cannot be reset, so a re-bind after detachment needs a fresh one
            // or Init would get an already-cancelled token.
            if (cancellationTokenSource.IsCancellationRequested)
                cancellationTokenSource = new CancellationTokenSource();

            _ = this.viewModel
                .Init(cancellationTokenSource.Token)
                .ContinueWith(task =>
                {
                    // Handle passes each inner exception to HandleInitFailure; any it returns
                    // false for are rethrown from this continuation, whose task is discarded.
                    task.Exception?.Handle(exception =>
                    {
                        return this.viewModel.HandleInitFailure(exception);
                    });
                },
                    TaskContinuationOptions.OnlyOnFaulted);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // A null parent means the view was removed, which is the only case that cancels.
            if (Parent != null)
                return;

            if (cancellationTokenSource.Token.CanBeCanceled)
                cancellationTokenSource.Cancel();
        }
    }

}
