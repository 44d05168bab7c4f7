/*
 * Code-behind for a StackLayout whose content comes from compiled XAML; the constructor only loads
 * that markup.
 */
using SpreaderToolbox.Models.DiaryModels;
using SpreaderToolbox.ViewModels.CustomViewsViewModel.MaterialViewsViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.CustomViews.MaterialViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MaterialOptionView : StackLayout
    {
        public MaterialOptionView()
        {
            // Builds the XAML-declared children, so they exist only after this call.
            InitializeComponent();
        }
    }
}
