/*
 * Modal dialog overlay whose content view is a bindable property. Showing and dismissing fade a
 * backdrop and the content together. OverlayPage calls these animations, one at a time, when the
 * page is first sized and when it closes.
 */
using System.Threading.Tasks;

using Selviria.IoM.UIFramework.ViewModels.Overlays;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selviria.IoM.UIFramework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DialogPage : OverlayPage<IDialogViewModel>
    {
        public View DialogContent
        {
            get => (View)GetValue(DialogContentProperty);
            set
            {
                SetValue(DialogContentProperty, value);
                // Raises the change notification again, even when SetValue found the value
                // unchanged and raised none.
                OnPropertyChanged(nameof(DialogContent));
            }
        }

        /// <summary>
        /// Two-way by default, so a binding can also receive a view assigned from the page side.
        /// </summary>
        public static BindableProperty DialogContentProperty = BindableProperty.Create(
            nameof(DialogContent),
            typeof(View),
            typeof(DialogPage),
            defaultValue: default(View),
            defaultBindingMode: BindingMode.TwoWay);

        public DialogPage()
        {
            InitializeComponent();
        }

        protected override async Task ShowAnimation()
        {
            // Runs both fades in parallel over 250 ms: the backdrop to 0.4 opacity and the content
            // to fully opaque. It finishes when the slower fade ends.
            await
                Task.WhenAll(
                    Blackdrop.FadeTo(0.4, 250, Easing.Linear),
                    DialogContent.FadeTo(1, 250, Easing.Linear))
                .ConfigureAwait(true);
        }

        protected override async Task DismissAnimation()
        {
            // Fades both to fully transparent, reversing the show animation.
            await
                Task.WhenAll(
                    Blackdrop.FadeTo(0, 250, Easing.Linear),
                    DialogContent.FadeTo(0, 250, Easing.Linear))
                .ConfigureAwait(true);
        }
    }
}
