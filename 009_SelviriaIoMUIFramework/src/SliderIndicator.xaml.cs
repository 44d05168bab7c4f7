/*
 * Defines a Xamarin.Forms IndicatorView whose appearance comes from its XAML markup, compiled at
 * build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Selviria.IoM.UIFramework.Attached;
using System.Runtime.CompilerServices;



namespace Selviria.IoM.UIFramework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SliderIndicator : IndicatorView
    {
        public SliderIndicator()
        {
            // Builds the indicator's content from that compiled XAML.
            InitializeComponent();
        }
    }
}
