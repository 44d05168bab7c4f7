/*
 * Renders a selectable row whose look follows a bound view model implementing
 * ICheckboxAndRadioViewModel. When the binding context changes, the control moves its
 * PropertyChanged subscription to the new view model, shows or hides the leading image and
 * trailing button, places the five grid children for the chosen orientation, then applies one of
 * four visual states. Later property changes only refresh the visual state or those two elements'
 * visibility. A tap runs the view model's toggle command only while the view model reports itself
 * enabled.
 */
using System;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.ViewModels.CheckboxAndRadio;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selviria.IoM.UIFramework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public abstract partial class AmaCheckboxAndRadio : StackLayout
    {
        #region Members
        /// <summary>
        /// The view model currently subscribed to; kept so its PropertyChanged handler can be
        /// removed when the binding context changes.
        /// </summary>
        private ICheckboxAndRadioViewModel? viewModel;
        #endregion //Members

        #region Properties
        /// <summary>
        /// Subclasses supply one image for each combination of selected and enabled, mirroring the
        /// four state names chosen in ChangeVisualState.
        /// </summary>
        public abstract ImageSource SelectedImageSource { get; }
        public abstract ImageSource DeselectedImageSource { get; }
        public abstract ImageSource SelectedDisabledImageSource { get; }
        public abstract ImageSource DeselectedDisabledImageSource { get; }
        #endregion //Properties

        #region MyRegion
        protected AmaCheckboxAndRadio()
        {
            // Builds the XAML-defined children (ActionImage, LeadingImage, TextLabel, Spacer,
            // TrailingButton, ContentGrid) that every later method reads or moves.
            InitializeComponent();
        }
        #endregion //MyRegion

        #region Binding and Lifecycle
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var newViewModel = BindingContext.EnsureBindingContextOfType<ICheckboxAndRadioViewModel>();
            // The old view model is unsubscribed first, so a replaced model stops driving this
            // control; if the new context yields no view model, the method returns right after
            // that.
            if (viewModel is not null)
            {
                viewModel.PropertyChanged -= ViewModelOnPropertyChanged;
            }
            if (newViewModel is null)
            {
                return;
            }
            viewModel = newViewModel;
            viewModel.PropertyChanged += ViewModelOnPropertyChanged;
            
            // Visibility is set before UpdateGridPositions because both layout methods read
            // LeadingImage.IsVisible and TrailingButton.IsVisible to pick margins.
            LeadingImage.IsVisible = viewModel.LeadingImageSource is not null;
            TrailingButton.IsVisible = viewModel.TrailingImageSource is not null;

            UpdateGridPositions();

            ChangeVisualState();
        }

        private void ViewModelOnPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (viewModel is null)
            {
                return;
            }

            // Only these four properties are handled; selection and enabled share one path because
            // both feed the state name.
            switch (e.PropertyName)
            {
                case nameof(ICheckboxAndRadioViewModel.IsSelected):
                case nameof(ICheckboxAndRadioViewModel.IsEnabled):
                    ChangeVisualState();
                    break;
                case nameof(ICheckboxAndRadioViewModel.LeadingImageSource):
                    LeadingImage.IsVisible = viewModel.LeadingImageSource is not null;
                    break;
                case nameof(ICheckboxAndRadioViewModel.TrailingImageSource):
                    TrailingButton.IsVisible = viewModel.TrailingImageSource is not null;
                    break;
            }
        }
        #endregion //Binding and Lifecycle

        #region Internal
        private void UpdateGridPositions()
        {
            if (viewModel is null)
            {
                return;
            }

            // LEADING places the selection image first, in column 0. TRAILING places
            // it last, in column 4.
            if (viewModel.Orientation == CheckboxOrRadioOrientation.LEADING)
            {
                UpdateLeadingActionLayout();
            }
            else
            {
                UpdateTrailingActionLayout();
            }

            // Four Auto columns and one Star column at index 3, where Spacer sits in both layouts,
            // so the spacer takes the leftover width and column 4 is pushed to the far edge.
            ContentGrid.ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Auto }
            };
        }

        private void UpdateLeadingActionLayout()
        {
            if (viewModel is null)
            {
                return;
            }

            Grid.SetColumn(ActionImage, 0);
            Grid.SetColumn(LeadingImage, 1);
            Grid.SetColumn(TextLabel, 2);
            Grid.SetColumn(Spacer, 3);
            Grid.SetColumn(TrailingButton, 4);

            // With HasInnerMargin the selection image is inset by Scale1 from the leading edge;
            // otherwise it sits flush.
            var leadingMargin = viewModel.HasInnerMargin ? Dimensions.Grid.Spacer.Scale1 : 0;

            ActionImage.Margin = new Thickness(leadingMargin, 0, 0, 0);

            if (LeadingImage.IsVisible)
            {
                LeadingImage.Margin = new Thickness(Dimensions.Grid.Spacer.ScaleHalf + Dimensions.Grid.Spacer.Scale1, 0, Dimensions.Grid.Spacer.ScaleHalf, 0);
                // With the trailing button visible the label gets no right margin, leaving the
                // button's ScaleHalf margin as the gap; without it, Scale2 pads the right edge.
                TextLabel.Margin = TrailingButton.IsVisible ? new Thickness(Dimensions.Grid.Spacer.ScaleHalf, 0, 0, 0) : new Thickness(Dimensions.Grid.Spacer.ScaleHalf, 0, Dimensions.Grid.Spacer.Scale2, 0);
            }
            else
            {
                TextLabel.Margin = TrailingButton.IsVisible ? new Thickness(12, 0, 0, 0) : new Thickness(12, 0, Dimensions.Grid.Spacer.Scale2, 0);
            }

            TrailingButton.Margin = new Thickness(Dimensions.Grid.Spacer.ScaleHalf, 0);
        }

        private void UpdateTrailingActionLayout()
        {
            if (viewModel is null)
            {
                return;
            }
            
            Grid.SetColumn(LeadingImage, 0);
            Grid.SetColumn(TextLabel, 1);
            Grid.SetColumn(TrailingButton, 2);
            Grid.SetColumn(Spacer, 3);
            Grid.SetColumn(ActionImage, 4);

            // In this layout the inner margin goes on the text label, which follows the leading
            // image at the start of the row.
            var trailingMargin = viewModel.HasInnerMargin ? Dimensions.Grid.Spacer.Scale1 : 0;

            TextLabel.Margin = new Thickness(trailingMargin, 0, 0, 0);
            LeadingImage.Margin = new Thickness(0);
            TrailingButton.Margin = new Thickness(0);

            // With the trailing button visible the selection image gets ScaleHalf on its left and
            // Scale2 on its right; otherwise Scale2 on both sides.
            if (LeadingImage.IsVisible)
            {
                ActionImage.Margin = TrailingButton.IsVisible ? new Thickness(Dimensions.Grid.Spacer.ScaleHalf, 0, Dimensions.Grid.Spacer.Scale2, 0) : new Thickness(Dimensions.Grid.Spacer.Scale2, 0);
            }
            else
            {
                ActionImage.Margin = TrailingButton.IsVisible ? new Thickness(Dimensions.Grid.Spacer.ScaleHalf, 0, Dimensions.Grid.Spacer.Scale2, 0) : new Thickness(Dimensions.Grid.Spacer.Scale2, 0);
            }
        }
        #endregion //Internal

        #region VisualStates
        protected override void ChangeVisualState()
        {
            base.ChangeVisualState();

            if (viewModel is null)
            {
                return;
            }

            // Example: IsEnabled false and IsSelected true give "SelectedDisabled"; IsEnabled true
            // and IsSelected false give "Deselected". GoToState only takes effect when a state
            // with that name exists in the control's visual state groups.
            var state = viewModel.IsEnabled
                ? viewModel.IsSelected
                    ? "Selected"
                    : "Deselected"
                : viewModel.IsSelected
                    ? "SelectedDisabled"
                    : "DeselectedDisabled";

            VisualStateManager.GoToState(this, state);
        }
        #endregion //VisualStates

        #region Events
        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            // Comparing with true also rejects a missing view model, so taps before binding or
            // while disabled do nothing.
            if (viewModel?.IsEnabled != true)
            {
                return;
            }

            viewModel?.ToggledCommand?.Execute(viewModel?.ToggledCommandParameter);
        }
        #endregion //Events
    }
}
