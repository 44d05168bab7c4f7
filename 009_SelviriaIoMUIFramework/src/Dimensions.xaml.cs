/*
 * Exposes typed, strongly named access to spacing and button sizes that are defined as XAML
 * resources. The dictionary loads its entries from XAML, and the nested static classes read them
 * back through the application-wide resources by key. Each property does the lookup again every
 * time it is read, so nothing is cached, and the values only resolve once the dictionary is merged
 * into the app's resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selviria.IoM.UIFramework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Dimensions : ResourceDictionary
    {
        public Dimensions()
        {
            // Fills this dictionary from its XAML. The static accessors below never read this
            // instance directly, only Application.Current.Resources.
            InitializeComponent();
        }

        private static double NamedDimension(string name)
        {
            // Both a missing key and a value of the wrong type lead to the exception. A value
            // boxed as int, such as 8, fails the double check and throws.
            if (Application.Current.Resources.TryGetValue(name, out var dimension) && dimension is double)
            {
                return (double)dimension;
            }

            else
            {
                throw new System.ArgumentException("Unable to find named dimension " + name +
                    ". Does your App.xaml include the Dimensions resource dictionary?");
            }
        }

        private static Thickness NamedThickness(string name)
        {
            // Same lookup rule as NamedDimension, but the stored value must be a boxed Thickness.
            if (Application.Current.Resources.TryGetValue(name, out var thickness) && thickness is Thickness)
            {
                return (Thickness)thickness;
            }
            else
            {
                throw new System.ArgumentException("Unable to find named dimension " + name + ". Does your App.xaml include the Dimensions resource dictionary?");
            }
        }

        public static class Grid
        {
            public static class Spacer
            {
                /// <summary>
                /// Each spacer key is read on every access, so a key replaced in the app resources
                /// shows up on the next read.
                /// </summary>
                public static double ScaleHalf => NamedDimension("GridSpacerScaleHalf");
                public static double Scale1 => NamedDimension("GridSpacerScale1");
                public static double Scale2 => NamedDimension("GridSpacerScale2");
                public static double Scale3 => NamedDimension("GridSpacerScale3");
                public static double Scale4 => NamedDimension("GridSpacerScale4");
                public static double Scale5 => NamedDimension("GridSpacerScale5");
                public static double Scale6 => NamedDimension("GridSpacerScale6");
                public static double Scale7 => NamedDimension("GridSpacerScale7");
                public static double Scale8 => NamedDimension("GridSpacerScale8");
                public static double Scale9 => NamedDimension("GridSpacerScale9");
                public static double Scale10 => NamedDimension("GridSpacerScale10");
            }
        }

        public static class Button
        {
            /// <summary>
            /// This is the only accessor here that returns a Thickness rather than a double.
            /// </summary>
            public static Thickness InnerSpacing => NamedThickness("ButtonInnerSpacing");
            public static double CornerRadius => NamedDimension("ButtonCornerRadius");
            public static double MinimumHeight => NamedDimension("ButtonMinimumHeight");

            public static double LoadingIndicatorSize => NamedDimension("ButtonLoadingIndicatorSize");
        }
    }
}
