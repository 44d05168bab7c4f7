/*
 * Table header cell that hands its view model to the ItemCell base, then builds its compiled XAML
 * layout.
 */
using Selviria.IoM.UIFramework.ViewModels.Table;
using Microsoft.Extensions.Logging;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace Selviria.IoM.UIFramework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TableHeaderCell : ItemCell<ITableHeaderViewModel>
    {
        public TableHeaderCell( ITableHeaderViewModel viewModel )
            : base( viewModel )
        {
            // Runs after the base constructor has received the view model, so the XAML elements
            // are created afterwards.
            InitializeComponent();
        }
    }
}
