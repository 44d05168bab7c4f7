/*
 * Shows a bottom-sheet overlay that slides up from below over a dimmed backdrop and slides back
 * down when dismissed. If the view model asks for full size, the first sizing check sets the
 * sheet's offset and height from the page height and hides content for that one check. A swipe
 * closes the sheet only when the view model allows it. Selection view models are told about the
 * close after the base close finishes.
 */
using System.Threading.Tasks;
using Selviria.IoM.UIFramework.ViewModels.ItemSelection;
using Selviria.IoM.UIFramework.ViewModels.Overlays;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IBottomSheetViewModel = Selviria.IoM.UIFramework.ViewModels.Overlays.IBottomSheetViewModel;

namespace Selviria.IoM.UIFramework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottomSheetPage : OverlayPage<IBottomSheetViewModel>
    {
        public static BindableProperty SheetContentProperty = BindableProperty.Create(nameof(SheetContent), typeof(View), typeof(BottomSheetPage), defaultBindingMode: BindingMode.TwoWay);

        public View SheetContent
        {
            get => (View) GetValue(SheetContentProperty);
            set
            {   
                SetValue(SheetContentProperty, value);
                OnPropertyChanged(nameof(SheetContent));
            }
        }

        private const double FULL_SIZE_TOP_SPACING = 60;
        private bool _fullSizeWasSet;

        public BottomSheetPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Content is held back only on the call that applies full size. Every other call returns
        /// true and shows it.
        /// </summary>
        protected override bool ShouldShowContent(double width, double height) => !UpdateFullSize(height);

        private bool UpdateFullSize(double height)
        {
            if (ViewModel == null || !ViewModel.FullSize || _fullSizeWasSet)
                return false;

            // The flag makes full sizing run once per page instance, so later height changes do
            // not resize the sheet.
            _fullSizeWasSet = true;
            // For example, a height of 800 and a bottom padding of 34 give 800 - (60 + 34) = 706.
            // The sheet starts 706 below its resting place and is 706 tall, and ShowAnimation then
            // translates it to 0.
            var translationY = height - (FULL_SIZE_TOP_SPACING + BottomSheet.Padding.Bottom);
            BottomSheet.TranslationY = translationY;
            BottomSheet.HeightRequest = translationY;
            return true;
        }

        private async void SwipeGestureRecognizer_OnSwiped(object sender, SwipedEventArgs e)
        {
	        if (ViewModel?.UseSwipeDownToClose ?? false)
		        await Close().ConfigureAwait(true);
        }

        protected override async Task ShowAnimation()
        {
            await Task.WhenAll(
                Blackdrop.FadeTo(0.4, easing: Easing.Linear),
                BottomSheet.TranslateTo(0, 0, easing: Easing.Linear)).ConfigureAwait(true);
        }
        
        protected override async Task DismissAnimation()
        {
            await Task.WhenAll(
                Blackdrop.FadeTo(0, easing: Easing.Linear),
                BottomSheet.TranslateTo(0, Height, easing: Easing.Linear)).ConfigureAwait(true);
        }

        internal override async Task Close()
        {
	        await base.Close().ConfigureAwait(true);
	        
            // OnClosed runs only after the base close has completed.
            if (ViewModel is ISelectValueBottomSheetViewModel viewModel)
                viewModel.OnClosed();
        }

        internal void UpdateSafeArea(double value)
        {
            // Thickness is a struct, so the copy is changed and then assigned back. Changing
            // BottomSheet.Padding.Bottom directly would not update the sheet.
            var padding = BottomSheet.Padding;
            padding.Bottom = value;

            BottomSheet.Padding = padding;
        }
    }
}
