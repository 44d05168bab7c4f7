/*
 * Puts a given view under a navigation bar inside a bottom sheet. The view is stored at
 * construction. When a binding context that implements the navigation view model arrives, a
 * transparent bar bound to its bar view model is stacked above the view, and that stack becomes
 * SheetContent. Any other binding context leaves SheetContent unset.
 */
using Selviria.IoM.UIFramework.ViewModels.Overlays;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework
{
    public class BottomSheetWithNavigationBarPage : BottomSheetPage
    {
        private readonly View _sheetContent;
        private NavigationBar _navigationBar;
        
        public BottomSheetWithNavigationBarPage(View sheetContent) 
        {
            _sheetContent = sheetContent;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            
            if (BindingContext == null)
                return;
            
            if (BindingContext is IBottomSheetWithNavigationViewModel viewModel)
            {
                // Each qualifying context change builds a new bar and layout, which replace the
                // previous SheetContent.
                _navigationBar = new NavigationBar
                {
                    BackgroundColor = Color.Transparent,
                    BindingContext = viewModel.NavigationBarViewModel,
                };
                
                CreateContentWithNavigationBar(_sheetContent);
            }
        }

        private void CreateContentWithNavigationBar(View content)
        {
            if (_navigationBar == null)
                return;
            
            var layout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0
            };
            layout.Children.Add(_navigationBar);
            layout.Children.Add(content);
            SheetContent = layout;
        }
    }
}
