using System.Collections.Generic;
using System.Linq;
using Selviria.SelmeRo.CommonTypes.Public.Common.Easymix;
using Xamarin.Forms;

namespace SpreaderToolbox.Models.UI.CustomControls
{
    /// <summary>
    /// A vertical bar of the blend: one segment per component, its height in proportion to the
    /// component's amount. DropPoints are kept for the slider the page lays over the bar.
    /// </summary>
    public class EasymixBar : StackLayout
    {
        /// <summary>
        /// Rebuilds only when a new sequence is assigned. Changes inside the same sequence are not
        /// seen until the size changes.
        /// </summary>
        public static readonly BindableProperty ItemSourceProperty =
            BindableProperty.Create(nameof(ItemSource), typeof(IEnumerable<AppFilterMixComponent>), typeof(EasymixBar),
                propertyChanged: (b, _, _) => ((EasymixBar)b).Build());

        public static readonly BindableProperty DropPointsProperty =
            BindableProperty.Create(nameof(DropPoints), typeof(List<double>), typeof(EasymixBar));

        private static readonly Color[] SegmentColors = { Color.FromHex("#FE6A00"), Color.FromHex("#7A7A7A"), Color.FromHex("#F9B233"), Color.FromHex("#3C3C3B"), Color.FromHex("#BCBCBC") };

        public EasymixBar()
        {
            Spacing = 0;
            WidthRequest = 40;
            SizeChanged += (_, _) => Build();
        }

        public IEnumerable<AppFilterMixComponent> ItemSource
        {
            get => (IEnumerable<AppFilterMixComponent>)GetValue(ItemSourceProperty);
            set => SetValue(ItemSourceProperty, value);
        }

        public List<double> DropPoints
        {
            get => (List<double>)GetValue(DropPointsProperty);
            set => SetValue(DropPointsProperty, value);
        }

        private void Build()
        {
            Children.Clear();
            var components = ItemSource?.ToList() ?? new List<AppFilterMixComponent>();
            // A missing amount counts as zero.
            var total = components.Sum(c => c.Amount ?? 0);
            // HeightRequest wins over the laid-out Height. Before layout both can be 0 or less,
            // and then each segment gets -1, the unset value, and sizes itself.
            var height = HeightRequest > 0 ? HeightRequest : Height;
            for (var i = 0; i < components.Count; i++)
            {
                // When every amount is zero, the components share equally, e.g. four components
                // get a quarter each.
                var share = total > 0 ? (components[i].Amount ?? 0) / total : 1.0 / components.Count;
                Children.Add(new BoxView
                {
                    Color = SegmentColors[i % SegmentColors.Length],
                    HeightRequest = height > 0 ? height * share : -1
                });
            }
        }
    }
}
