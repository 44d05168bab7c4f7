/*
 * Constructs a RoundedCornersFrame view whose ViewProvider attribute names
 * LoginPromoDialogViewModel.
 */
namespace SpreaderToolbox.Views.DialogViews
{
    [Selviria.IoM.UIFramework.Attributes.ViewProvider(typeof(SpreaderToolbox.ViewModels.DialogViewModels.LoginPromoDialogViewModel))]
    public partial class LoginPromoView
    {
        public LoginPromoView()
        {
            // Builds the view's content from its compiled XAML.
            InitializeComponent();
        }
    }
}
