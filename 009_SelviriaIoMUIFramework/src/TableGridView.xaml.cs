/*
 * Builds a grid of item cells from a table view model and rebuilds it whenever the data changes.
 * Setting the binding context to an ITableGridViewModel subscribes to its property changes and
 * triggers a rebuild, and so do later TableItems notifications and any change to ShouldUpdateCell.
 * Each rebuild clears the grid, turns every row item into a cell through ItemCellsGenerator and
 * places it by column and row index. It can optionally stripe the rows.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Selviria.IoM.UIFramework.ViewModels.Table;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selviria.IoM.UIFramework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TableGridView : Grid
    {
        public static readonly BindableProperty ShouldUpdateCellProperty = BindableProperty.Create(
            nameof(ShouldUpdateCell),
            typeof(bool),
            typeof(TableGridView), defaultValue: true, defaultBindingMode: BindingMode.OneWay, propertyChanged: ShouldUpdateCellsBackgroundColorChanged);

        public bool ShouldUpdateCell
        {
            get => (bool)GetValue(ShouldUpdateCellProperty);
            set => SetValue(ShouldUpdateCellProperty, value);
        }

        /// <summary>
        /// Only read during a rebuild, so assigning a new generator affects cells from the next
        /// rebuild onward.
        /// </summary>
        public IItemCellsGenerator ItemCellsGenerator { get; set; } = new DefaultItemCellsGenerator();

        public TableGridView()
        {
            InitializeComponent();
        }

        private ITableGridViewModel? viewModel;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A null context leaves the current view model and its subscription in place.
            if (this.BindingContext == null)
            {
                return;
            }

            // Unsubscribing first stops a replaced view model from still triggering rebuilds of
            // this grid.
            if (viewModel is INotifyPropertyChanged vm)
            {
                vm.PropertyChanged -= NotifyPropertyChangedOnPropertyChanged;
            }

            if (this.BindingContext is ITableGridViewModel tableGridViewModel)
            {
                this.viewModel = tableGridViewModel;
                OnViewModelSet();
            }
        }

        private void OnViewModelSet()
        {
            if (viewModel is INotifyPropertyChanged vm)
            {
                vm.PropertyChanged += NotifyPropertyChangedOnPropertyChanged;
            }

            UpdateGrid();
        }

        private void NotifyPropertyChangedOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ITableGridViewModel.TableItems))
            {
                UpdateGrid();
            }
        }

        private void UpdateGrid()
        {
            this.Grid.Children.Clear();
            // The grid is already cleared here, so a null or empty TableItems leaves it empty.
            if (viewModel?.TableItems?.Any() != true)
            {
                return;
            }

            int row = 0;

            foreach (Row<IItemViewModel> r in viewModel.TableItems)
            {
                // With ColumnCount 3, a row of 2 items throws, and cells from earlier rows stay
                // added.
                if (r.Count != viewModel.ColumnCount)
                {
                    throw new ArgumentException($"{nameof(ExpandableView)}: rowcount should be {viewModel.ColumnCount} but list have items of count {r.Count}.");
                }

                for (int i = 0; i < viewModel.ColumnCount; ++i)
                {
                    var cell = ItemCellsGenerator.GetCellForViewModel(r.ElementAt(i));
                    if (this.ShouldUpdateCell)
                    {
                        UpdateCell(cell, row);
                    }

                    // Places the cell at column i of the current row.
                    Grid.Children.Add(cell, i, row);
                }

                ++row;
            }
        }

        static void ShouldUpdateCellsBackgroundColorChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // Runs on every value change, so switching to false rebuilds the grid without
            // striping.
            if (bindable is not TableGridView view)
            {
                return;
            }

            view.UpdateGrid();
        }

        protected virtual void UpdateCell(ItemCell cell, int row)
        {
            if (cell is TableItemCell)
            {
                // Row 0 gets white, row 1 the light background, row 2 white again, and so on.
                // Other cell types keep their own color.
                cell.BackgroundColor = row % 2 == 0 ? Color.White : Colors.BackgroundLight;
            }
        }
    }
}
