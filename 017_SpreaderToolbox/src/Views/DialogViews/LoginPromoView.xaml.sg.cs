#pragma warning disable
[assembly:global::Xamarin.Forms.Xaml.XamlResourceId("Views/DialogViews/LoginPromoView.xaml", "Views/DialogViews/LoginPromoView.xaml", typeof(global::SpreaderToolbox.Views.DialogViews.LoginPromoView))]
namespace SpreaderToolbox.Views.DialogViews {
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Views/DialogViews/LoginPromoView.xaml")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute (global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    [global::Selviria.IoM.UIFramework.Attributes.ViewProvider (typeof(global::SpreaderToolbox.ViewModels.DialogViewModels.LoginPromoDialogViewModel))]
    public partial class LoginPromoView : global::Selviria.IoM.UIFramework.RoundedCornersFrame {}
}
