using Selviria.IoM.UIFramework.ViewModels.Table;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selviria.IoM.UIFramework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TableItemCell : ItemCell<ITableItemViewModel>
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Selviria.IoM.UIFramework.TableItemCell"/> class.
        /// </summary>
        /// <param name="itemViewModel">Item view model.</param>
        public TableItemCell(ITableItemViewModel itemViewModel) : base(itemViewModel)
        {
            // Loads the XAML layout; the ItemHeight static resource must be resolvable here, or
            // loading throws.
            InitializeComponent();
        }
    }
}
