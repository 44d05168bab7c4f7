/*
 * A BoxView whose look is set in its XAML, compiled at build time.
 */
namespace SpreaderToolbox.Views.Components
{
  using Xamarin.Forms;
  using Xamarin.Forms.Xaml;

  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class DividerView : BoxView
  {
    public DividerView()
    {
      this.InitializeComponent();
    }
  }

}
