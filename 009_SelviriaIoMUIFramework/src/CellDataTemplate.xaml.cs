/*
 * Pairs a XAML resource dictionary, compiled at build time, with code that loads it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selviria.IoM.UIFramework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CellDataTemplate : ResourceDictionary
    {
        public CellDataTemplate()
        {
            // Loads the XAML-declared resources; without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
