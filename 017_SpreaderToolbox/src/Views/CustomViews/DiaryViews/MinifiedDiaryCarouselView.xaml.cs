/*
 * Pairs a cover-flow card view with a stepper indicator inside a stack layout and keeps their
 * positions in step. The ItemSource, StartIndex and CurrentIndex bindable properties reach the
 * inner views through a PropertyChanged handler attached to OuterStack. Swiping the cover flow
 * pushes its selected index into the stepper and back into CurrentIndex, so two-way bindings see
 * user moves. TransparentColor goes straight to the stepper, and measuring enforces a minimum
 * height.
 */
using PanCardView;
using PanCardView.Extensions;
using SpreaderToolbox.Models.UI.CustomListItems;
using System;
using System.Collections;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.CustomViews.DiaryViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MinifiedDiaryCarouselView : StackLayout
    {
        /// <summary>
        /// Lower bound, in layout units, for the height this view requests during measurement.
        /// </summary>
        private const double MINIMAL_HEIGHT = 285;

        public MinifiedDiaryCarouselView()
        {
            InitializeComponent();
            // Both handlers are attached after InitializeComponent, which creates the named
            // CoverFlowView, OuterStack and CarouselStepper elements.
            CoverFlowView.PropertyChanged += CoverFlowOnPropertyChanged;
            OuterStack.PropertyChanged += StackLayoutOnPropertyChanged;
          
        }

        /// <summary>
        /// Keeps the width the base layout computes and raises the height to at least
        /// MINIMAL_HEIGHT. For example, a request of 200 becomes 285, while 400 stays 400.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var output = base.OnMeasure(widthConstraint, heightConstraint);

            var requestedHeight = output.Request.Height;

            if (requestedHeight < MINIMAL_HEIGHT)
            {
                requestedHeight = MINIMAL_HEIGHT;
            }

            return new SizeRequest(new Size(output.Request.Width, requestedHeight));
        }

        private void CoverFlowOnPropertyChanged(object o, PropertyChangedEventArgs pcea)
        {
            // Only changes to SelectedIndex are relayed. Copying the index into CurrentIndex
            // exposes a user swipe to any two-way binding.
            if (pcea.PropertyName == "SelectedIndex")
            {
                CarouselStepper.CurrentIndex = CoverFlowView.SelectedIndex;
                CurrentIndex                 = CoverFlowView.SelectedIndex;
            }
        }

        private void StackLayoutOnPropertyChanged(object o, PropertyChangedEventArgs pcea)
        {
            switch (pcea.PropertyName)
            {
                case nameof(ItemSource):

                CoverFlowView.ItemsSource = ItemSource;

                // The stepper is told how many items there are, and it is hidden unless there are
                // at least two. For example, 3 items give ItemCount 3 and a visible stepper, while
                // 1 item hides it.
                CarouselStepper.ItemCount = ItemSource.Count();
                
                CarouselStepper.IsVisible = ItemSource.Count() > 1;

                    break;

                case nameof(StartIndex):

                    // Only the cover flow is set here. The stepper follows through
                    // CoverFlowOnPropertyChanged when SelectedIndex actually changes.
                    CoverFlowView.SelectedIndex = StartIndex;

                    break;

                case nameof(CurrentIndex):

                    // Both inner views are set directly, so they agree even if the cover flow
                    // already had this index.
                    CoverFlowView.SelectedIndex = CurrentIndex;

                    CarouselStepper.CurrentIndex = CurrentIndex;

                    break;
            }
        }

        public static readonly BindableProperty ItemSourceProperty = BindableProperty.Create(
            "ItemSource",
            typeof(IEnumerable),
            typeof(MinifiedDiaryCarouselView),
            defaultBindingMode:     BindingMode.TwoWay,
            propertyChanged:        PropertyChangedItemSource);

        public IEnumerable ItemSource
        {
            get => (IEnumerable)GetValue(ItemSourceProperty);
            set => SetValue(ItemSourceProperty, value);
        }

        /// <summary>
        /// Writes the new value back into the same property. Setting an equal value raises no
        /// further change in Xamarin.Forms, so this does not recurse.
        /// </summary>
        private static void PropertyChangedItemSource(BindableObject bindable, object oldValue, object newValue)
        {
            ((MinifiedDiaryCarouselView)bindable).ItemSource = (IEnumerable)newValue;
        }

        public static readonly BindableProperty StartIndexProperty = BindableProperty.Create(
            "StartIndex",
            typeof(int),
            typeof(MinifiedDiaryCarouselView),
            defaultValue:           0,
            defaultBindingMode:     BindingMode.TwoWay,
            propertyChanged:        PropertyChangedStartIndex);

        public int StartIndex
        {
            get => (int)GetValue(StartIndexProperty);
            set => SetValue(StartIndexProperty, value);
        }

        private static void PropertyChangedStartIndex(BindableObject bindable, object oldValue, object newValue)
        {
            ((MinifiedDiaryCarouselView)bindable).StartIndex = (int)newValue;
        }

        public static readonly BindableProperty CurrentIndexProperty = BindableProperty.Create(
            "CurrentIndex",
            typeof(int),
            typeof(MinifiedDiaryCarouselView),
            defaultValue: 0,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: PropertyChangedCurrentIndex);

        public int CurrentIndex
        {
            get => (int)GetValue(CurrentIndexProperty);
            set => SetValue(CurrentIndexProperty, value);
        }

        private static void PropertyChangedCurrentIndex(BindableObject bindable, object oldValue, object newValue)
        {
            ((MinifiedDiaryCarouselView)bindable).CurrentIndex = (int)newValue;
        }

        /// <summary>
        /// The propertyChanged callback does not run for the default value, so the stepper receives
        /// a color only once this property is set.
        /// </summary>
        public static readonly BindableProperty TransparentColorProperty = BindableProperty.Create(
            "TransparentColor",
            typeof(Color),
            typeof(MinifiedDiaryCarouselView),
            defaultValue: Color.FromHex("#ebebeb"),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: PropertyChangedTransparentColor);

        public Color TransparentColor
        {
            get => (Color)GetValue(TransparentColorProperty);
            set => SetValue(TransparentColorProperty, value);
        }

        /// <summary>
        /// The color is forwarded to the stepper and not used by this view itself.
        /// </summary>
        private static void PropertyChangedTransparentColor(
            BindableObject bindable,
            object oldValue,
            object newValue)
        {
            ((MinifiedDiaryCarouselView)bindable).CarouselStepper.TransparentColor = (Color)newValue;
        }
    }
}
