/*
 * Toggles a view model's IsSearching flag as the search field's inner Entry gains and loses focus.
 * The constructor attaches the focus handlers once. OnBindingContextChanged keeps a typed
 * view-model reference in step with BindingContext. Both handlers do nothing while that reference
 * is null.
 */
using System;
using SpreaderToolbox.Attributes;
using SpreaderToolbox.Core.Models.Features;
using SpreaderToolbox.ViewModels.SettingsFolder;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.SettingsFolder
{
    [Feature(FeatureType.SpreadTableSettings)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpreadTableSettingsPage : BaseContentPage
    {
        private SpreadTableSettingsPageViewModel viewModel;
        
        public SpreadTableSettingsPage()
        {
            InitializeComponent();

            // SearchField must contain an element named "Entry" that is an Entry; otherwise the
            // cast or the subscriptions below throw during construction.
            var entry = (Entry) SearchField.FindByName("Entry");
            entry.Focused += EntryOnFocused;
            entry.Unfocused += EntryOnUnfocused;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Clearing the reference makes later focus events no-ops.
            if (BindingContext == null)
            {
                this.viewModel = null;
                return;
            }

            // Any other type throws rather than keeping the previous view model.
            if (!(BindingContext is SpreadTableSettingsPageViewModel viewModel))
            {
                throw new ArgumentException(
                    $"{nameof(SpreadTableSettingsPage)}: {nameof(BindingContext)} must be type of {typeof(SpreadTableSettingsPageViewModel)} but is {BindingContext.GetType()}");
            }

            this.viewModel = viewModel;
        }

        private void EntryOnFocused(object sender, FocusEventArgs e)
        {
            if (viewModel == null)
            {
                return;
            }
            
            viewModel.IsSearching = true;
        }

        private void EntryOnUnfocused(object sender, FocusEventArgs e)
        {
            if (viewModel == null)
            {
                return;
            }
            
            viewModel.IsSearching = false;
        }
    }
}
