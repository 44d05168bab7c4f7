/*
 * Declares the field's background colour as a bindable property. It defaults to white, flows one
 * way from source to view, and runs a change callback.
 */
using Selviria.IoM.UIFramework.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selviria.IoM.UIFramework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TextField : Grid
    {
        public static readonly BindableProperty FieldBackgroundColorProperty =
            BindableProperty.Create(nameof(FieldBackgroundColor), typeof(Color), typeof(TextField), Color.White, BindingMode.OneWay, propertyChanged: FieldBackgroundColorPropertyChanged);
    }
}
