using System;
using Xamarin.Forms;

namespace SpreaderToolbox.Views.CustomViews
{
    /// <summary>
    /// A grid that keeps its height at <see cref="AspectRatio"/> times its width, as large as the space
    /// it is given allows.
    /// </summary>
    public class AspectRatioLayout : Grid
    {
        public static readonly BindableProperty AspectRatioProperty = BindableProperty.Create(
            nameof(AspectRatio), typeof(double), typeof(AspectRatioLayout), 1d,
            propertyChanged: (bindable, _, _) => ((AspectRatioLayout)bindable).InvalidateMeasure());

        public double AspectRatio
        {
            get => (double)GetValue(AspectRatioProperty);
            set => SetValue(AspectRatioProperty, value);
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var width = Math.Min(widthConstraint, heightConstraint / AspectRatio);
            var size = new Size(width, width * AspectRatio);
            return new SizeRequest(size, size);
        }
    }
}
