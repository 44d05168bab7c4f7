/*
 * Shows a dialog plate driven by a DefaultDialogViewModel: each time the binding context changes,
 * it reads the view model and shows or hides the title, message, image and up to three buttons.
 * Buttons are laid out first, in one column or side by side. The text margins then depend on
 * whether any button ended up visible. Every update step returns early when the view model is
 * null, leaving the controls as they were.
 */
using System.Collections.Generic;
using System.Linq;
using Selviria.IoM.UIFramework.Attributes;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.ViewModels.Overlays;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selviria.IoM.UIFramework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [ViewProvider(typeof(DefaultDialogViewModel))]
    public partial class InformationPlateView : ContentView
    {
        private DefaultDialogViewModel viewModel;

        public InformationPlateView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The field may end up null; each Update method checks for that and does nothing in
            // that case.
            viewModel = BindingContext.EnsureBindingContextOfType<DefaultDialogViewModel>();
            // UpdateButtons must run before UpdateTexts, because the text margins are chosen from
            // the buttons' IsVisible values set here.
            UpdateButtons();
            UpdateTexts();
            UpdateImage();
        }

        private void UpdateTexts()
        {
            if (viewModel == null)
            {
                return;
            }

            TitleLabel.IsVisible = !string.IsNullOrWhiteSpace(viewModel.Title);
            MessageLabel.IsVisible = !string.IsNullOrWhiteSpace(viewModel.Message);

            // This reads the button visibility just set by UpdateButtons, so it reflects the
            // current view model.
            var visibleButtons = PrimaryButton.IsVisible || SecondaryButton.IsVisible || TertiaryButton.IsVisible;

            // The title gets a Scale1 gap above a message, or a Scale3 gap above the buttons when
            // there is no message; with neither below it, the margin stays zero.
            if (TitleLabel.IsVisible)
            {
                var margin = new Thickness();

                if (MessageLabel.IsVisible)
                {
                    margin.Bottom = Dimensions.Grid.Spacer.Scale1;
                }
                else if (visibleButtons)
                {
                    margin.Bottom = Dimensions.Grid.Spacer.Scale3;
                }

                TitleLabel.Margin = margin;
            }

            if (MessageLabel.IsVisible)
            {
                var margin = new Thickness();

                // The message gets a Scale3 gap only when at least one button follows it.
                if (visibleButtons)
                {
                    margin.Bottom = Dimensions.Grid.Spacer.Scale3;
                }

                MessageLabel.Margin = margin;
            }

            TitleLabel.HorizontalTextAlignment = viewModel.TitleAlignment;
            MessageLabel.HorizontalTextAlignment = viewModel.MessageAlignment;
        }

        private void UpdateImage()
        {
            if (viewModel == null)
            {
                return;
            }

            DialogImage.IsVisible = viewModel.ImageSource != null;
        }

        private void UpdateButtons()
        {
            if (viewModel == null)
            {
                return;
            }

            // Any orientation other than HORIZONTAL takes the vertical layout.
            if (viewModel.ButtonOrientationStyle == ViewModels.Buttons.ButtonOrientationStyle.HORIZONTAL)
            {
                UpdateButtonsToHorizontal();
            }
            else
            {
                UpdateButtonsToVertical();
            }
        }

        private void UpdateButtonsToVertical()
        {
            ButtonLayout.RowSpacing = Dimensions.Grid.Spacer.Scale1;
            PrimaryButton.IsVisible = !string.IsNullOrWhiteSpace(viewModel.PrimaryButtonText);
            SecondaryButton.IsVisible = !string.IsNullOrWhiteSpace(viewModel.SecondaryButtonText);
            TertiaryButton.IsVisible = !string.IsNullOrWhiteSpace(viewModel.TertiaryButtonText);

            var buttons = new List<TalroTor>()
            {
                PrimaryButton,
                SecondaryButton,
                TertiaryButton
            };

            // Visible buttons get consecutive rows so hidden ones leave no gap. For example, with
            // Primary hidden, Secondary takes row 0 and Tertiary row 1. Hidden buttons keep
            // whatever row they had.
            var row = 0;
            foreach (var button in buttons.Where(b => b.IsVisible))
            {
                button.SetValue(Grid.RowProperty, row++);
                button.SetValue(Grid.ColumnProperty, 0);
            }
        }

        private void UpdateButtonsToHorizontal()
        {
            ButtonLayout.ColumnSpacing = Dimensions.Grid.Spacer.Scale2;
            PrimaryButton.IsVisible = !string.IsNullOrWhiteSpace(viewModel.PrimaryButtonText);
            SecondaryButton.IsVisible = !string.IsNullOrWhiteSpace(viewModel.SecondaryButtonText);
            // The horizontal layout never shows the tertiary button. It is parked in cell 0,0.
            TertiaryButton.IsVisible = false;

            TertiaryButton.SetValue(Grid.RowProperty, 0);
            TertiaryButton.SetValue(Grid.ColumnProperty, 0);

            PrimaryButton.SetValue(Grid.RowProperty, 0);
            SecondaryButton.SetValue(Grid.RowProperty, 0);

            // When both buttons show, Primary moves to column 1 and Secondary sits left of it in
            // column 0. A lone button stays in column 0.
            PrimaryButton.SetValue(Grid.ColumnProperty, PrimaryButton.IsVisible && SecondaryButton.IsVisible ? 1 : 0);
            SecondaryButton.SetValue(Grid.ColumnProperty, 0);
        }
    }
}
