/*
 * Keeps a navigation bar's two action buttons and title label in step with an
 * INavigationBarViewModel taken from the binding context. When the binding context changes, the
 * control removes its handler from the previous view model, subscribes to the new one and
 * refreshes button visibility. Later changes to the leading or trailing text or image refresh
 * visibility again. On each size allocation it recomputes the title's side margins from which
 * buttons are visible and how wide they are, so the margins reflect visibility as of the last
 * layout pass.
 */
using System.ComponentModel;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.ViewModels.NavigationBar;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selviria.IoM.UIFramework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NavigationBar : Grid
    {
        /// <summary>
        /// The view model currently subscribed to; it is null when the binding context yields none,
        /// which also turns the visibility update into a no-op.
        /// </summary>
        private INavigationBarViewModel viewModel;

        public NavigationBar()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var viewModelTemp = BindingContext.EnsureBindingContextOfType<INavigationBarViewModel>();

            //we have to unsubscribe in case the binding context receives a new viewModel.
            //we don't need both subscriptions
            if (viewModel != null)
            {
                viewModel.PropertyChanged -= ViewModelOnPropertyChanged;
            }

            if (viewModelTemp == null)
            {
                viewModel = null;
            }
            else
            {
                viewModel = viewModelTemp;
                viewModel.PropertyChanged += ViewModelOnPropertyChanged;
                // Runs once at attach time, because the handler only reacts to property changes
                // that happen afterwards.
                UpdateActionButtonVisibilities();
            }
        }

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(viewModel.LeadingText):
                case nameof(viewModel.LeadingImageSource):
                case nameof(viewModel.TrailingText):
                case nameof(viewModel.TrailingImageSource):
                    // Any other property name is ignored, so only these four can change button
                    // visibility.
                    UpdateActionButtonVisibilities();
                    break;
            }
        }

        private void UpdateActionButtonVisibilities()
        {
            if (viewModel == null)
                return;

            // Visibility is read from the buttons' own Text and ImageSource, not from the view
            // model, so a button with whitespace-only text and no image is hidden.
            LeadingButton.IsVisible =
                !string.IsNullOrWhiteSpace(LeadingButton.Text) || LeadingButton.ImageSource != null;
            TrailingButton.IsVisible =
                !string.IsNullOrWhiteSpace(TrailingButton.Text) || TrailingButton.ImageSource != null;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            UpdateTitleRightAndLeftMargin();
        }

        private void UpdateTitleRightAndLeftMargin()
        {
            var newMargin = new Thickness();
            var isLeadingButtonVisible = LeadingButton.IsVisible;
            var isTrailingButtonVisible = TrailingButton.IsVisible;

            // With neither button visible, the title gets an equal Scale2 margin on both sides.
            if (!isLeadingButtonVisible && !isTrailingButtonVisible)
            {
                newMargin.Left = Dimensions.Grid.Spacer.Scale2;
                newMargin.Right = Dimensions.Grid.Spacer.Scale2;
            }
            else if (isLeadingButtonVisible && !isTrailingButtonVisible)
            {
                newMargin.Left = Dimensions.Grid.Spacer.ScaleHalf;
                // With only one button visible, the far side is padded by that button's width and
                // outer margin, so the title keeps equal space on both sides.
                newMargin.Right = Dimensions.Grid.Spacer.ScaleHalf + LeadingButton.Width + LeadingButton.Margin.Left;
            }
            else if (!isLeadingButtonVisible && isTrailingButtonVisible)
            {
                newMargin.Right = Dimensions.Grid.Spacer.ScaleHalf;
                newMargin.Left = Dimensions.Grid.Spacer.ScaleHalf + TrailingButton.Width + TrailingButton.Margin.Right;
            }
            else if (isLeadingButtonVisible && isTrailingButtonVisible)
            {
                var trailingActualWidth = TrailingButton.Width + TrailingButton.Margin.Right;
                var leadActualWidth = LeadingButton.Width + LeadingButton.Margin.Left;
                double remainderOfLeading = 0;
                double remainderOfTrailing = 0;
                // Example: leading 40 wide with left margin 8 gives 48, and trailing 60 wide with
                // right margin 4 gives 64. Trailing is wider, so Left becomes ScaleHalf plus 16
                // and Right stays ScaleHalf. Equal widths leave both remainders at zero.
                if (trailingActualWidth > leadActualWidth)
                {
                    // by deducting leading actual width from trailing one,
                    // we're getting an offset to the left.
                    remainderOfLeading = trailingActualWidth - leadActualWidth;
                }
                else if (leadActualWidth > trailingActualWidth)
                {
                    remainderOfTrailing = leadActualWidth - trailingActualWidth;
                }

                newMargin.Right = Dimensions.Grid.Spacer.ScaleHalf + remainderOfTrailing;
                newMargin.Left = Dimensions.Grid.Spacer.ScaleHalf + remainderOfLeading;
            }

            // Replaces the whole margin, so any top or bottom margin set on the label is reset to
            // zero.
            TitleLabel.Margin = newMargin;
        }
    }
}
