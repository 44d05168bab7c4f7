/*
 * Base pages for modal overlays. Each overlay plays its show animation once, when it is first laid
 * out, and plays its dismiss animation before the modal is popped. A one-slot semaphore keeps show
 * and dismiss from overlapping. Three flags track whether content is shown, is being shown, or is
 * closing. Close ignores calls until showing has succeeded.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.ViewModels.Overlays;

using Xamarin.Essentials;

using Xamarin.Forms;

namespace Selviria.IoM.UIFramework
{
    /// <summary>
    /// Lets holders of any overlay page call Close without knowing its view-model type.
    /// </summary>
    public abstract class OverlayPage : ContentPage
    {
        internal abstract Task Close();
    }

    public abstract class OverlayPage<TViewModel> : OverlayPage where TViewModel : class, IOverlayViewModel
    {
        /// <summary>
        /// Prevents parallel execution of animations to avoid visual artifacts
        /// </summary>
        readonly SemaphoreSlim _animationLock = new SemaphoreSlim(1, 1);

        /// <summary>
        /// True only after a show animation finished without fault. Close does nothing until then.
        /// </summary>
        bool _isContentInitialized;
        /// <summary>
        /// Stops a second Close from starting while one is dismissing.
        /// </summary>
        bool _isClosing;
        /// <summary>
        /// Layout can call OnSizeAllocated repeatedly, so this stops a second show from starting
        /// while one is running.
        /// </summary>
        bool _isShowingContent;

        /// <summary>
        /// Null until a binding context is set. Taps and back presses then never close the page.
        /// </summary>
        protected TViewModel ViewModel;

        protected abstract Task ShowAnimation();

        protected abstract Task DismissAnimation();

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            ViewModel = BindingContext.EnsureBindingContextOfType<TViewModel>();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (_isContentInitialized || _isShowingContent)
                return;

            if (ShouldShowContent(width, height))
            {
                _isShowingContent = true;
                // A faulted show leaves the content uninitialized, so the next size allocation
                // tries again.
                ShowContent()
                    .ContinueWith(t => { _isContentInitialized = !t.IsFaulted; _isShowingContent = false; })
                    .ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Shows on the first allocation by default. Subclasses can wait for a suitable size.
        /// </summary>
        protected virtual bool ShouldShowContent(double width, double height) => true;

        public async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            if (ViewModel?.UseClickOutsideToClose ?? false)
            {
                await Close().ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Always returns true, so the platform never pops the page itself. Close is started here
        /// but not awaited.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (ViewModel?.UseClickOutsideToClose ?? false)
            {
                Close();
            }

            return true;
        }

        private async Task ShowContent()
        {
            // The release is in finally, so a throwing animation cannot block later show or
            // dismiss calls.
            await _animationLock.WaitAsync().ConfigureAwait(true);
            try
            {
                await ShowAnimation().ConfigureAwait(true);
            }
            finally
            {
                _animationLock.Release();
            }
        }

        private async Task DismissContent()
        {
            await _animationLock.WaitAsync().ConfigureAwait(true);
            try
            {
                await DismissAnimation().ConfigureAwait(true);
            }
            finally
            {
                _animationLock.Release();
            }
        }

        internal override async Task Close()
        {
            if (_isClosing || !_isContentInitialized)
                return;

            if (ViewModel is null)
                return;

            try
            {
                _isClosing = true;

                await MainThread.InvokeOnMainThreadAsync(
                    async () =>
                    {
                        await DismissContent().ConfigureAwait(true);
                        // Pops the top modal of the main page without a platform animation, after
                        // the dismiss animation has played.
                        await Application.Current.MainPage.Navigation.PopModalAsync(false).ConfigureAwait(true);
                    })
                .ConfigureAwait(true);
            }
            finally
            {
                // Reset even when dismissing or popping fails, so a later Close can try again.
                _isClosing = false;
            }
        }
    }
}
