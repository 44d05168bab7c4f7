/*
 * Routes template selection through a nested selector chosen by the item's ButtonStyle, so each
 * style can carry its own ListView/StackLayout split. SECONDARY and TERTIARY have dedicated
 * selectors, while PRIMARY and any other enum value use the primary one.
 */
using Selviria.IoM.UIFramework.Enums;
using Selviria.IoM.UIFramework.ViewModels.Buttons;
using System;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.TemplateSelectors
{
    public class ButtonStyleTemplateSelectorSelector : DataTemplateSelector
    {
        public DataTemplateSelector? PrimaryButtonTemplateSelector { get; set; }
        public DataTemplateSelector? SecondaryButtonTemplateSelector { get; set; }
        public DataTemplateSelector? TertiaryButtonTemplateSelector { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Items that are not button view models skip the switch and hit the exception.
            if (item is ButtonItemViewModel buttonItem)
            {
                switch (buttonItem.ButtonStyle)
                {
                    case ButtonStyle.SECONDARY:
                        // When the matching selector property is unset, break falls out of the
                        // switch to the throw rather than trying another style's selector.
                        if (SecondaryButtonTemplateSelector != null) return SecondaryButtonTemplateSelector.SelectTemplate(item, container);
                        break;
                    case ButtonStyle.TERTIARY:
                        if (TertiaryButtonTemplateSelector != null) return TertiaryButtonTemplateSelector.SelectTemplate(item, container);
                        break;
                    default:
                        if (PrimaryButtonTemplateSelector != null) return PrimaryButtonTemplateSelector.SelectTemplate(item, container);
                        break;
                }
                
            }
            throw new ArgumentException($"{nameof(ButtonStyleTemplateSelectorSelector)}: Can not {nameof(OnSelectTemplate)} wir item of type {item.GetType()}.");
        }
    }
}
