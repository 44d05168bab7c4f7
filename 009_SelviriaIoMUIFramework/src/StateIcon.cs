/*
 * A circular state badge built as a XAML-backed Grid, whose markup defines an element named
 * Ellipse. The BorderColor and EllipseFillColor bindable properties push their values onto that
 * Ellipse's Stroke and Fill through change callbacks. Image is stored as a bindable value but is
 * not applied to any child in this code.
 */
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace Selviria.IoM.UIFramework
{
    public partial class StateIcon : Grid
    {
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(StateIcon), default(Color),
                propertyChanged: BorderColorPropertyChanged);

        public static readonly BindableProperty ImageProperty =
            BindableProperty.Create(nameof(Image), typeof(ImageSource), typeof(StateIcon));

        /// <summary>
        /// Xamarin.Forms runs propertyChanged only when the value moves away from the current one,
        /// so the White default never reaches Ellipse.Fill on its own; the markup's fill stands
        /// until a different color is set.
        /// </summary>
        public static readonly BindableProperty EllipseFillColorProperty =
            BindableProperty.Create(nameof(EllipseFillColor), typeof(Color), typeof(StateIcon), Color.White,
                propertyChanged: EllipseFillColorPropertyChanged);

        public StateIcon()
        {
            // Builds the markup children, including the Ellipse that both change callbacks write
            // to.
            InitializeComponent();
        }

        private static void BorderColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var icon = (StateIcon)bindable;
            // A fresh SolidColorBrush is made on each change, built from the property value, which
            // already equals newValue here.
            icon.Ellipse.Stroke = new SolidColorBrush(icon.BorderColor);
        }

        private static void EllipseFillColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            StateIcon icon = bindable as StateIcon;
            // Unlike the direct cast in the border callback, a non-StateIcon bindable is silently
            // skipped here.
            if (icon != null)
            {
                icon.Ellipse.Fill = new SolidColorBrush(icon.EllipseFillColor);
            }
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public ImageSource Image
        {
            get => (ImageSource)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        public Color EllipseFillColor
        {
            get => (Color)GetValue(EllipseFillColorProperty);
            set => SetValue(EllipseFillColorProperty, value);
        }
    }
}
