using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace SpreaderToolbox.Models.UI
{
    /// <summary>
    /// A list view inside a scroll view: it asks for the height of all its rows (RowHeight each)
    /// so the page scrolls instead of the list.
    /// </summary>
    public class AutoHeightListView : ListView
    {
        public AutoHeightListView()
        {
            PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(ItemsSource) || e.PropertyName == nameof(RowHeight))
                {
                    if (ItemsSource is INotifyCollectionChanged observable)
                    {
                        observable.CollectionChanged -= OnCollectionChanged;
                        observable.CollectionChanged += OnCollectionChanged;
                    }
                    UpdateHeight();
                }
            };
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => UpdateHeight();

        private void UpdateHeight()
        {
            var count = (ItemsSource as IEnumerable)?.Cast<object>().Count() ?? 0;
            HeightRequest = RowHeight > 0 ? count * RowHeight : -1;
        }
    }
}
