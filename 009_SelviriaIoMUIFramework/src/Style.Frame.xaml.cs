/*
 * A resource dictionary whose entries come from its paired XAML, compiled at build time.
 */
namespace Selviria.IoM.UIFramework
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StyleFrame : ResourceDictionary
    {
        public StyleFrame()
        {
            // Loads the XAML-declared resources into this dictionary instance.
            InitializeComponent();
        }
    }
}
