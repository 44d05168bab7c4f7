/*
 * A stack-layout cell that mirrors a section item view model onto its child views: which trailing
 * element shows, whether the leading image and the two text labels show, and whether the cell is
 * enabled. When the binding context changes, it detaches from the previous view model, attaches to
 * the new one and refreshes all of that state at once. After that, property-change notifications
 * refresh only the part tied to the changed property. Toggling the switch writes the new value
 * back to the view model and runs its switch command.
 */
using System.ComponentModel;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.ViewModels.Section;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selviria.IoM.UIFramework
{
    /// <summary>
    /// Implements a section item cell
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SectionItemCell : StackLayout
    {
        #region Properties

        /// <summary>
        /// The view model this cell is currently subscribed to, kept so the handler can be detached
        /// from it when the binding context changes.
        /// </summary>
        private ISectionItemCellViewModel viewModel;

        #endregion

        //=============================================================================
        #region Constructor

        public SectionItemCell()
        {
            InitializeComponent();
        }

        #endregion
        //=============================================================================

        //=============================================================================
        #region Protected Methods

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var newViewModel = BindingContext.EnsureBindingContextOfType<ISectionItemCellViewModel>();

            // Unsubscribe before replacing, so that a cell reused for another item stops reacting
            // to changes on the previous item.
            if (viewModel != null)
            {
                viewModel.PropertyChanged -= ViewModelOnPropertyChanged;
            }

            if (newViewModel == null)
            {
                viewModel = null;
            }
            else
            {
                viewModel = newViewModel;

                viewModel.PropertyChanged += ViewModelOnPropertyChanged;

                // The initial sync is needed because PropertyChanged only reports later changes,
                // not the values already present.
                UpdateTrailingVisibilities();
                UpdateLeadingVisibility();
                UpdateTextVisibilities();
                UpdateCellIsEnabled();
            }
        }

        #endregion
        //=============================================================================

        //=============================================================================
        #region Private Methods

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Property names not listed here are ignored. Title and SubTitle share one refresh
            // because both labels are recomputed together.
            switch (e.PropertyName)
            {
                case nameof(ISectionItemCellViewModel.CellType):
                    UpdateTrailingVisibilities();
                    break;

                case nameof(ISectionItemCellViewModel.LeadingImageSource):
                    UpdateLeadingVisibility();
                    break;

                case nameof(ISectionItemCellViewModel.SubTitle):
                case nameof(ISectionItemCellViewModel.Title):
                    UpdateTextVisibilities();
                    break;

                case nameof(ISectionItemCellViewModel.IsEnabled):
                    UpdateCellIsEnabled();
                    break;
            }
        }

        private void UpdateCellIsEnabled()
        {
            if (viewModel == null)
            {
                return;
            }

            IsEnabled = viewModel.IsEnabled;
            // A disabled cell is drawn at half opacity, and the switch is disabled explicitly as
            // well as the layout.
            Opacity = viewModel.IsEnabled ? 1.0 : 0.5;
            Switch.IsEnabled= viewModel.IsEnabled;
        }

        private void UpdateTextVisibilities()
        {
            // A null, empty or whitespace-only text hides its label; for example, a Title of "  "
            // hides TitleLabel. With no view model, both labels are hidden.
            TitleLabel.IsVisible = !string.IsNullOrWhiteSpace(viewModel?.Title);
            SubTitleLabel.IsVisible = !string.IsNullOrWhiteSpace(viewModel?.SubTitle);
        }

        private void UpdateLeadingVisibility()
        {
            if (viewModel == null)
            {
                return;
            }

            LeadingImage.IsVisible = viewModel.LeadingImageSource != null;
        }

        private void UpdateTrailingVisibilities()
        {
            if (viewModel == null)
            {
                return;
            }

            // Only IMAGE and SWITCH show a trailing element; any other value hides both.
            switch (viewModel.CellType)
            {
                case SectionCellTrailingType.IMAGE:
                    TrailingImage.IsVisible = true;
                    Switch.IsVisible = false;
                    break;

                case SectionCellTrailingType.SWITCH:
                    TrailingImage.IsVisible = false;
                    Switch.IsVisible = true;
                    break;

                default:
                    TrailingImage.IsVisible = false;
                    Switch.IsVisible = false;
                    break;
            }
        }

        private void Switch_OnToggled(object sender, ToggledEventArgs e)
        {
            // Matches only a non-null view model whose IsEnabled is true, so toggles without a
            // view model or on a disabled item change nothing.
            if (viewModel is not { IsEnabled: true })
            {
                return;
            }

            // IsSwitchedOn is set before the command runs, so the command sees the new value. A
            // null command is skipped.
            viewModel.IsSwitchedOn = e.Value;
            viewModel.SwitchCommand?.Execute(viewModel.SwitchCommandParameter);
        }

        #endregion
        //=============================================================================
    }
}
