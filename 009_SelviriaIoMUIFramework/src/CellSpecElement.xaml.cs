/*
 * A stack layout that shows an image beside a text description, exposing both as bindable
 * properties whose change callbacks copy each new value directly onto its Image and Label members.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selviria.IoM.UIFramework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CellSpecElement : StackLayout
    {
        /// <summary>
        /// Binds one way by default, so values flow from the binding source into the control only;
        /// the default is null.
        /// </summary>
        public static readonly BindableProperty ImageSourceProperty =
            BindableProperty.Create("ImageSource", typeof(ImageSource), typeof(CellSpecElement), default(ImageSource), defaultBindingMode: BindingMode.OneWay, propertyChanged: IconPropertyChanged);

        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        /// <summary>
        /// Casts the bindable back to this class, so the property must only be registered on this
        /// type.
        /// </summary>
        static void IconPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((CellSpecElement)bindable).Image.Source = (ImageSource)newValue;
        }

        public static readonly BindableProperty DescriptionProperty =
            BindableProperty.Create("Description", typeof(string), typeof(CellSpecElement), default(string), defaultBindingMode: BindingMode.OneWay, propertyChanged: DescriptionPropertyChanged);

        public string Description
        {
            get => (string)GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }

        static void DescriptionPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((CellSpecElement)bindable).Label.Text = ((string)newValue);
        }

        /// <summary>
        /// InitializeComponent has to run first, because Image and Label are null until it does,
        /// and the change callbacks write to them.
        /// </summary>
        public CellSpecElement()
        {
            InitializeComponent();
        }
    }
}
