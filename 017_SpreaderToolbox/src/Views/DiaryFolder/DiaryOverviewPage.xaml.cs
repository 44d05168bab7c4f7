using System.CodeDom.Compiler;
using SpreaderToolbox.Core.Models.Features;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.DiaryFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Attributes.Feature(FeatureType.Diary)]
    public partial class DiaryOverviewPage : BaseContentPage
    {
        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private BaseContentPage outerPage;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Grid LayoutGrid;

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private StackLayout SpecialBar;

        public DiaryOverviewPage()
        {
            InitializeComponent();
            SpecialBar.PropertyChanged += SpecialBarPropertyChanged;
            AddSwipeGesture();
        }

        private void SpecialBarPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("IsVisible"))
                if (SpecialBar.IsVisible)
                    LayoutGrid.RowDefinitions[0].Height = 100;
                else
                    LayoutGrid.RowDefinitions[0].Height = 0;
        }

        private void DragGestureRecognizer_OnDragStarting(object sender, DragStartingEventArgs e)
        {
            SpecialBar.IsVisible = true;
        }

        private void DragGestureRecognizer_OnDropCompleted(object sender, DropCompletedEventArgs e)
        {
            SpecialBar.IsVisible = false;
        }
    }
}
