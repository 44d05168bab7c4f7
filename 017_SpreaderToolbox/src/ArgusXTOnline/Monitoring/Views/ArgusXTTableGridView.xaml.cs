/*
 * Provides a grid control with four bindable string properties that its XAML can bind to for
 * display, three of which default to "-" while the caption defaults to null. At construction it
 * discards whatever columns the markup defined and installs two fixed, equal-width columns sized
 * from the device's screen width, computed once.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.ArgusXTOnline.Monitoring.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArgusXTTableGridView : Grid
    {
        public static readonly BindableProperty CaptionProperty =
            BindableProperty.Create(nameof(Caption), typeof(string), typeof(ArgusXTTableGridView));
        public string Caption
        {
            set { SetValue(CaptionProperty, value); }
            get { return (string)GetValue(CaptionProperty); }
        }

        /// <summary>
        /// The "-" default is what appears until a value is bound or set.
        /// </summary>
        public static readonly BindableProperty LastTramLineValueProperty =
            BindableProperty.Create(nameof(LastTramLineValue), typeof(string), typeof(ArgusXTTableGridView), "-");
        public string LastTramLineValue
        {
            set { SetValue(LastTramLineValueProperty, value); }
            get { return (string)GetValue(LastTramLineValueProperty); }
        }

        public static readonly BindableProperty ReferenceOneProperty =
            BindableProperty.Create(nameof(ReferenceOne), typeof(string), typeof(ArgusXTTableGridView), "-");
        public string ReferenceOne
        {
            set { SetValue(ReferenceOneProperty, value); }
            get { return (string)GetValue(ReferenceOneProperty); }
        }

        public static readonly BindableProperty ReferenceTwoProperty =
            BindableProperty.Create(nameof(ReferenceTwo), typeof(string), typeof(ArgusXTTableGridView), "-");
        public string ReferenceTwo
        {
            set { SetValue(ReferenceTwoProperty, value); }
            get { return (string)GetValue(ReferenceTwoProperty); }
        }

        public ArgusXTTableGridView()
        {
            InitializeComponent();
            // Runs after InitializeComponent so these columns replace any defined in the XAML.
            ForceGridColumnDefinitions();
        }

        private void ForceGridColumnDefinitions()
        {
            const double layoutPadding = 64;

            // Pixel width divided by density gives device-independent units; for example, 1080 px
            // at density 3 is 360, minus 64 padding is 296, giving 148 per column.
            var cellSize = (DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density - layoutPadding) / 2;
            this.ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = cellSize },
                new ColumnDefinition { Width = cellSize },
            };
        }
    }
}
