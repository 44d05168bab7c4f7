/*
 * A StackLayout whose children are declared in its XAML, compiled at build time.
 */
namespace SpreaderToolbox.Views.Components
{
  using Xamarin.Forms;
  using Xamarin.Forms.Xaml;

  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class TextItemView : StackLayout
  {
    public TextItemView()
    {
      this.InitializeComponent();
    }
  }
}
