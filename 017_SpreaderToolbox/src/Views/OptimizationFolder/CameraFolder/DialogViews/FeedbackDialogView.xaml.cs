/*
 * Code-behind for the feedback dialog that scrolls its scroll view to the custom text field
 * whenever the field's visibility changes.
 */
using System.Threading.Tasks;
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Attributes;
using SpreaderToolbox.ViewModels.OptimizationFolder.CameraFolder.DialogViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.OptimizationFolder.CameraFolder.DialogViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [ViewProvider(typeof(FeedbackDialogViewModel))]
    public partial class FeedbackDialogView
    {
        public FeedbackDialogView()
        {
            // Must run before the handler is attached, because it creates CustomTextField and
            // ScrollView.
            this.InitializeComponent();

            // This event must be triggered with a delay, see https://github.com/xamarin/Xamarin.Forms/issues/2471
            CustomTextField.PropertyChanged += (sender, args) =>
            {
                // Only the property name is checked, so the scroll runs on both showing and
                // hiding.
                if (args.PropertyName.Equals(nameof(VisualElement.IsVisible)))
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await Task.Delay(200).ConfigureAwait(true);
                        // Animates the scroll so the field's end lines up with the visible area.
                        await ScrollView
                            .ScrollToAsync(CustomTextField, ScrollToPosition.End, true);
                    });
            };
        }
    }
}
