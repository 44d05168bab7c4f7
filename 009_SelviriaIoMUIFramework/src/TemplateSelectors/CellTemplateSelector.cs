using System;
using Selviria.IoM.UIFramework.ViewModels.Buttons;
using Selviria.IoM.UIFramework.ViewModels.CheckboxAndRadio;
using Selviria.IoM.UIFramework.ViewModels.Section;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.TemplateSelectors
{
    /// <summary>
    /// Picks the view for each cell view model of a list: section header, section item, checkbox,
    /// radio or button.
    /// </summary>
    public class CellTemplateSelector : DataTemplateSelector
    {
        public DataTemplate? SectionHeaderTemplate { get; set; }
        public DataTemplate? SectionItemTemplate { get; set; }
        public DataTemplate? CheckboxTemplate { get; set; }
        public DataTemplate? RadioTemplate { get; set; }
        public DataTemplate? SectionHeaderCellTemplate { get; set; }
        public DataTemplate? SectionItemCellTemplate { get; set; }
        public DataTemplate? CheckboxCellTemplate { get; set; }
        public DataTemplate? RadioCellTemplate { get; set; }
        public DataTemplateSelector? ButtonStyleDataTemplateSelector { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // A ListView needs ViewCell templates, other containers take plain views.
            var inCell = container is ListView;
            return item switch
            {
                ISectionHeaderCellViewModel => inCell ? SectionHeaderCellTemplate : SectionHeaderTemplate,
                ISectionItemCellViewModel => inCell ? SectionItemCellTemplate : SectionItemTemplate,
                ICheckboxViewModel => inCell ? CheckboxCellTemplate : CheckboxTemplate,
                IRadioViewModel => inCell ? RadioCellTemplate : RadioTemplate,
                ButtonItemViewModel when ButtonStyleDataTemplateSelector != null => ButtonStyleDataTemplateSelector.SelectTemplate(item, container),
                _ => throw new ArgumentException($"{nameof(CellTemplateSelector)}: Can not {nameof(OnSelectTemplate)} with item of type {item?.GetType()}.")
            };
        }
    }
}
