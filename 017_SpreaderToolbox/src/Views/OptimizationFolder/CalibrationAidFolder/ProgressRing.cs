using Xamarin.Forms;

namespace SpreaderToolbox.Models.UI.CustomControls
{
    /// <summary>
    /// A progress drawn as a ring: Progress (0..1) of the ring in RingProgressColor over
    /// RingBaseColor, RingThickness wide.
    /// </summary>
    public class ProgressRing : ProgressBar
    {
        /// <summary>
        /// Each new value is also written to the inherited ProgressColor. Setting ProgressColor
        /// directly does not change this property, so the two can then differ.
        /// </summary>
        public static readonly BindableProperty RingProgressColorProperty =
            BindableProperty.Create(nameof(RingProgressColor), typeof(Color), typeof(ProgressRing), Color.Default,
                propertyChanged: (b, o, n) => ((ProgressRing)b).ProgressColor = (Color)n);

        public static readonly BindableProperty RingBaseColorProperty =
            BindableProperty.Create(nameof(RingBaseColor), typeof(Color), typeof(ProgressRing), Color.Default);

        /// <summary>
        /// The default is 5.0. No range is enforced here, so zero or negative values are passed on
        /// as they are.
        /// </summary>
        public static readonly BindableProperty RingThicknessProperty =
            BindableProperty.Create(nameof(RingThickness), typeof(double), typeof(ProgressRing), 5.0);

        public Color RingProgressColor
        {
            get => (Color)GetValue(RingProgressColorProperty);
            set => SetValue(RingProgressColorProperty, value);
        }

        public Color RingBaseColor
        {
            get => (Color)GetValue(RingBaseColorProperty);
            set => SetValue(RingBaseColorProperty, value);
        }

        public double RingThickness
        {
            get => (double)GetValue(RingThicknessProperty);
            set => SetValue(RingThicknessProperty, value);
        }
    }
}
