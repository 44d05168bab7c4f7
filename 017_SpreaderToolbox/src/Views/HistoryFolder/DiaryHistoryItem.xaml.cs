/*
 * Compiled XAML view that exposes one bindable command, so a parent can bind or set a tap action
 * on it.
 */
using System.Windows.Input;
using SpreaderToolbox.Models.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.HistoryFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DiaryHistoryItem : ContentView
    {
        /// <summary>
        /// No default is given, so the command stays null until bound or set.
        /// </summary>
        public static readonly BindableProperty ItemTapCommandProperty = BindableProperty.Create(
            nameof(ItemTapCommand), typeof(ICommand), typeof(DiaryHistoryItem));

        public ICommand ItemTapCommand
        {
            get => (ICommand)GetValue(ItemTapCommandProperty);
            set => SetValue(ItemTapCommandProperty, value);
        }

        public DiaryHistoryItem()
        {
            // Builds the view from its compiled XAML.
            InitializeComponent();
        }
    }
}
