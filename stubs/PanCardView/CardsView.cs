// Stands in for PanCardView's CardsView, CarouselView and CoverFlowView (package not served). With no
// touch screen here, a cards view shows the card of its selected item (its ItemTemplate filled with that
// item) as its content; SelectedIndex moves it, kept within the items, or wrapped round when IsCyclical.
// There are no swipe animations, so the interaction flags stay as bound.
using System.Collections;
using System.Collections.Specialized;
using PanCardView.Extensions;
using Xamarin.Forms;

namespace PanCardView
{
    public class CardsView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CardsView),
                propertyChanged: (bindable, oldValue, newValue) => ((CardsView)bindable).OnItemsSourceChanged((IEnumerable)oldValue, (IEnumerable)newValue));

        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(CardsView), -1, BindingMode.TwoWay,
                coerceValue: (bindable, value) => ((CardsView)bindable).CoerceIndex((int)value),
                propertyChanged: (bindable, _, _) => ((CardsView)bindable).ShowSelectedCard());

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CardsView),
                propertyChanged: (bindable, _, _) => ((CardsView)bindable).ShowSelectedCard());

        public static readonly BindableProperty IsCyclicalProperty =
            BindableProperty.Create(nameof(IsCyclical), typeof(bool), typeof(CardsView), false);

        public static readonly BindableProperty IsAutoInteractionRunningProperty =
            BindableProperty.Create(nameof(IsAutoInteractionRunning), typeof(bool), typeof(CardsView), false, BindingMode.TwoWay);

        public static readonly BindableProperty IsUserInteractionRunningProperty =
            BindableProperty.Create(nameof(IsUserInteractionRunning), typeof(bool), typeof(CardsView), false, BindingMode.TwoWay);

        /// <summary>
        /// Has no effect in this stub: every shown card is built anew from the template, where
        /// PanCardView reuses card views when this is true.
        /// </summary>
        public static readonly BindableProperty IsViewReusingEnabledProperty =
            BindableProperty.Create(nameof(IsViewReusingEnabled), typeof(bool), typeof(CardsView), true);

        public static readonly BindableProperty IsVerticalSwipeEnabledProperty =
            BindableProperty.Create(nameof(IsVerticalSwipeEnabled), typeof(bool), typeof(CardsView), true);

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public bool IsCyclical
        {
            get => (bool)GetValue(IsCyclicalProperty);
            set => SetValue(IsCyclicalProperty, value);
        }

        public bool IsAutoInteractionRunning
        {
            get => (bool)GetValue(IsAutoInteractionRunningProperty);
            set => SetValue(IsAutoInteractionRunningProperty, value);
        }

        public bool IsUserInteractionRunning
        {
            get => (bool)GetValue(IsUserInteractionRunningProperty);
            set => SetValue(IsUserInteractionRunningProperty, value);
        }

        public bool IsViewReusingEnabled
        {
            get => (bool)GetValue(IsViewReusingEnabledProperty);
            set => SetValue(IsViewReusingEnabledProperty, value);
        }

        public bool IsVerticalSwipeEnabled
        {
            get => (bool)GetValue(IsVerticalSwipeEnabledProperty);
            set => SetValue(IsVerticalSwipeEnabledProperty, value);
        }

        object SelectedItem => SelectedIndex >= 0 && SelectedIndex < ItemsSource.Count() ? ItemAt(SelectedIndex) : null;

        object ItemAt(int index)
        {
            if (ItemsSource is IList list)
                return list[index];
            var i = 0;
            foreach (var item in ItemsSource)
                if (i++ == index)
                    return item;
            return null;
        }

        int CoerceIndex(int index)
        {
            var count = ItemsSource.Count();
            // With no items yet the index is kept, to be fitted to the items when they come.
            if (count == 0)
                return index;
            if (IsCyclical)
                return ((index % count) + count) % count;
            return index < 0 ? 0 : index >= count ? count - 1 : index;
        }

        void OnItemsSourceChanged(IEnumerable oldItems, IEnumerable newItems)
        {
            if (oldItems is INotifyCollectionChanged oldNotifier)
                oldNotifier.CollectionChanged -= OnItemsChanged;
            if (newItems is INotifyCollectionChanged newNotifier)
                newNotifier.CollectionChanged += OnItemsChanged;
            OnItemsChanged(this, null);
        }

        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Re-applying the index keeps it within the new items; an unchanged index still shows the new card.
            var index = SelectedIndex;
            SelectedIndex = index;
            if (SelectedIndex == index)
                ShowSelectedCard();
        }

        void ShowSelectedCard()
        {
            var item = SelectedItem;
            if (item == null || ItemTemplate == null)
            {
                Content = null;
                return;
            }
            var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
            var card = (View)template.CreateContent();
            card.BindingContext = item;
            Content = card;
        }
    }

    public class CarouselView : CardsView
    {
    }

    public class CoverFlowView : CarouselView
    {
        /// <summary>
        /// Stored but never read in this stub, which shows no neighbouring cards; PanCardView uses
        /// it to place them.
        /// </summary>
        public static readonly BindableProperty PositionShiftValueProperty =
            BindableProperty.Create(nameof(PositionShiftValue), typeof(double), typeof(CoverFlowView), 0.0);

        /// <summary>How far the neighbouring cards show beside the selected one.</summary>
        public double PositionShiftValue
        {
            get => (double)GetValue(PositionShiftValueProperty);
            set => SetValue(PositionShiftValueProperty, value);
        }
    }
}
