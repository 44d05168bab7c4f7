/*
 * Shows a bindable list of rows of CellSpecGridItemViewModel items as a vertical stack of grids,
 * one grid per row and one equal-width column per item. Each item becomes a CellSpecElement bound
 * to the item's Text and ImageSource. The children are rebuilt at construction and whenever Items
 * is replaced.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Selviria.IoM.UIFramework.ViewModels;
using Selviria.IoM.UIFramework.ViewModels.Table;
using System.Collections.Generic;
using System.Collections;
using Xamarin.Essentials;
using Microsoft.Extensions.Logging;
using Selviria.IoM.UIFramework.Extensions;

namespace Selviria.IoM.UIFramework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CellSpecGridView : StackLayout
    {
        public static readonly BindableProperty ItemsProperty =
            BindableProperty.Create(nameof(Items), typeof(IEnumerable<Row<CellSpecGridItemViewModel>>), typeof(CellSpecGridView), new List<Row<CellSpecGridItemViewModel>>(), propertyChanged: ItemsPropertyChanged, defaultBindingMode: BindingMode.TwoWay);

        public IList<Row<CellSpecGridItemViewModel>> Items
        {
            // Any value assigned to Items must also implement IList, because the getter casts to
            // it.
            get => (IList<Row<CellSpecGridItemViewModel>>)GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        /// <summary>
        /// Runs only when the Items reference changes, so adding to or removing from the same list
        /// does not trigger a rebuild.
        /// </summary>
        private static void ItemsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (CellSpecGridView)bindable;
            control.InitChildren();
        }

        public CellSpecGridView()
        {
            InitializeComponent();
            InitChildren();
        }

        void InitChildren()
        {
            // Clearing first stops a rebuild from stacking duplicate grids, and null or empty
            // Items leave the view blank.
            Children.Clear();
            if (this.Items == null || this.Items.Count == 0)
                return;

            foreach(var row in this.Items)
            {
                // The column index restarts for each row. For example, a row of three items gets
                // columns 0 to 2, each a third of the width.
                var index = 0;
                var grid = new Grid()
                {
                    ColumnDefinitions = new ColumnDefinitionCollection()
                };
                foreach (var columnItem in row)
                {
                    var columnDefinition = new ColumnDefinition()
                    {
                        Width = GridLength.Star
                    };
                    grid.ColumnDefinitions.Add(columnDefinition);

                    var element = new CellSpecElement()
                    {
                        Description = columnItem.Text,
                        ImageSource = columnItem.ImageSource
                    };

                    // These bindings keep the element in step with later changes to its item.
                    element.SetBinding(CellSpecElement.DescriptionProperty, new Binding("Text", BindingMode.TwoWay, source: columnItem));
                    element.SetBinding(CellSpecElement.ImageSourceProperty, new Binding("ImageSource", BindingMode.TwoWay, source: columnItem));

                    grid.Children.Add(element, index++, 0);
                }
                this.Children.Add(grid);
            }

        }
    }
}
