/*
 * Carousel whose measured height never drops below MinHeight. Changing MinHeight invalidates the
 * measure and forces layout, so the new floor applies at once.
 */
using PanCardView;
using Xamarin.Forms;

namespace SpreaderToolbox.Models.UI
{
    public class MinimumHeightCarouselView : PanCardView.CarouselView
    {
        public float MinHeight
        {
            get => (float)GetValue(MinHeightProperty);
            set => SetValue(MinHeightProperty, value);
        }
        public static readonly BindableProperty MinHeightProperty = BindableProperty.Create("MinHeight", typeof(float), typeof(MinimumHeightCarouselView), null, propertyChanged: MinHeightPropertyChanged);

        private static void MinHeightPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            MinimumHeightCarouselView view = (MinimumHeightCarouselView)bindable;
            {
                view.InvalidateMeasure();
                view.ForceLayout();
            }
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var result = base.OnMeasure(widthConstraint, heightConstraint);
            // Only the requested height is raised and the width is kept; if base asks 120 with
            // MinHeight 200, the request becomes 200, while a request of 250 stays as it is.
            if (result.Request.Height < MinHeight)
                result.Request = new Size(result.Request.Width, MinHeight);
            return result;
        }
    }
}
