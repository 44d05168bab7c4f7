/*
 * Picks the data template for a button view model from two parallel sets: view-cell templates when
 * the host is a ListView, and plain templates when it is a StackLayout. Within each set, circle
 * and square item view models get their own template, and every other item falls back to the
 * rectangular one.
 */
using Selviria.IoM.UIFramework.ViewModels.Buttons;
using System;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.TemplateSelectors
{
    public class ButtonStyleTemplateSelector : DataTemplateSelector
    {
        public DataTemplate? RectButtonTemplate { get; set; }
        public DataTemplate? CircleButtonTemplate { get; set; }
        public DataTemplate? SquareButtonTemplate { get; set; }
        public DataTemplate? RectButtonViewCellTemplate { get; set; }
        public DataTemplate? CircleButtonViewCellTemplate { get; set; }
        public DataTemplate? SquareButtonViewCellTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The container decides which set is used; any host other than a ListView or a
            // StackLayout reaches the ArgumentException below.
            if (container is ListView)
            {
                if (item is CircleButtonItemViewModel) return CircleButtonViewCellTemplate;
                if (item is SquareButtonItemViewModel) return SquareButtonViewCellTemplate;
                return RectButtonViewCellTemplate;
            }
            else if (container is StackLayout)
            {
                if (item is CircleButtonItemViewModel) return CircleButtonTemplate;
                if (item is SquareButtonItemViewModel) return SquareButtonTemplate;
                return RectButtonTemplate;
            }
            throw new ArgumentException($"{nameof(ButtonStyleTemplateSelector)}: Can not {nameof(OnSelectTemplate)} with item of type {item.GetType()}.");
        }
    }
}
