/*
 * Hosts one replaceable content view inside the templated card and ties that view's visibility to
 * the IsExpanded value of an IExpandableViewModel binding context. When the context changes, the
 * handler is moved from the old view model's PropertyChanged to the new one and the content is
 * rebound. On Android, each IsExpanded change triggers a delayed layout invalidation.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Selviria.IoM.UIFramework.ViewModels;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selviria.IoM.UIFramework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExpandableView : Frame
    {
        public View ExpandableContent
        {
            get => expandableContent;

            set
            {
                // The previous content leaves the card before the new one is added, so only one
                // content view is hosted at a time.
                if (ExpandableContent != null)
                    card.Children.Remove(ExpandableContent);

                expandableContent = value;
                card.Children.Add(ExpandableContent);

                UpdateChildVisibilityBinding(ExpandableContent);
            }
        }

        private IExpandableViewModel viewModel;
        private View expandableContent;

        public ExpandableView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A null context returns here before unsubscribing, so the previous view model stays
            // subscribed.
            if (BindingContext is null)
                return;

            if (viewModel is INotifyPropertyChanged viewModelNotifyPropertyChanged)
                viewModelNotifyPropertyChanged.PropertyChanged -= NotifyPropertyChangedOnPropertyChanged;

            // A context that is not an IExpandableViewModel leaves viewModel unchanged but already
            // unsubscribed.
            if (BindingContext is IExpandableViewModel vm)
            {
                viewModel = vm;
                OnViewModelSet();
            }
        }

        private void OnViewModelSet()
        {
            if (viewModel is INotifyPropertyChanged viewModelNotifyPropertyChanged)
                viewModelNotifyPropertyChanged.PropertyChanged += NotifyPropertyChangedOnPropertyChanged;

            if (ExpandableContent != null)
                UpdateChildVisibilityBinding(ExpandableContent);
        }

        private async void NotifyPropertyChangedOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IExpandableViewModel.IsExpanded))
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    // Waits 300 ms before re-measuring, so the layout is redone after the
                    // visibility change.
                    await Task.Delay(300);
                    this.InvalidateLayout();
                }
            }
        }


        private void UpdateChildVisibilityBinding(View view)
        {
            // Drops any binding to an earlier view model; with no view model the view keeps its
            // current IsVisible value, unbound.
            view.RemoveBinding(VisualElement.IsVisibleProperty);

            if (viewModel == null)
                return;

            view.IsVisible = viewModel.IsExpanded;
            view.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(IExpandableViewModel.IsExpanded), source: viewModel));
        }
    }
}
