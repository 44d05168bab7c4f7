namespace SpreaderToolbox.Views.DialogViews
{
    public partial class LoginPromoView
    {
        public LoginPromoView()
        {
            // Builds the compiled XAML layout; must run before touching its elements.
            InitializeComponent();
        }
    }
}
