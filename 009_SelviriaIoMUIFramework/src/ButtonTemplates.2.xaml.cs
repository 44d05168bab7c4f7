/*
 * Registers lazily loaded button templates, then selectors that fetch them by key, so templates
 * must be added first.
 */
using Selviria.IoM.UIFramework.TemplateSelectors;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Selviria.IoM.UIFramework
{
    public partial class ButtonTemplates : Xamarin.Forms.ResourceDictionary
    {
        private void InitializeComponent()
        {
            var primaryRectButtonTemplate = new DataTemplate();
            var primaryRectButtonTemplateLoader = new PrimaryRectButtonTemplateLoader { parentValues = new object[] { primaryRectButtonTemplate, this }, root = this };
            ((IDataTemplate)primaryRectButtonTemplate).LoadTemplate = primaryRectButtonTemplateLoader.LoadDataTemplate;
            Add("PrimaryRectButtonTemplate", primaryRectButtonTemplate);

            var primaryRectButtonViewCellTemplate = new DataTemplate();
            var primaryRectButtonViewCellTemplateLoader = new PrimaryRectButtonViewCellTemplateLoader { parentValues = new object[] { primaryRectButtonViewCellTemplate, this }, root = this };
            ((IDataTemplate)primaryRectButtonViewCellTemplate).LoadTemplate = primaryRectButtonViewCellTemplateLoader.LoadDataTemplate;
            Add("PrimaryRectButtonViewCellTemplate", primaryRectButtonViewCellTemplate);

            var primaryCircleButtonTemplate = new DataTemplate();
            var primaryCircleButtonTemplateLoader = new PrimaryCircleButtonTemplateLoader { parentValues = new object[] { primaryCircleButtonTemplate, this }, root = this };
            ((IDataTemplate)primaryCircleButtonTemplate).LoadTemplate = primaryCircleButtonTemplateLoader.LoadDataTemplate;
            Add("PrimaryCircleButtonTemplate", primaryCircleButtonTemplate);

            var primaryCircleButtonViewCellTemplate = new DataTemplate();
            var primaryCircleButtonViewCellTemplateLoader = new PrimaryCircleButtonViewCellTemplateLoader { parentValues = new object[] { primaryCircleButtonViewCellTemplate, this }, root = this };
            ((IDataTemplate)primaryCircleButtonViewCellTemplate).LoadTemplate = primaryCircleButtonViewCellTemplateLoader.LoadDataTemplate;
            Add("PrimaryCircleButtonViewCellTemplate", primaryCircleButtonViewCellTemplate);

            var primarySquareButtonTemplate = new DataTemplate();
            var primarySquareButtonTemplateLoader = new PrimarySquareButtonTemplateLoader { parentValues = new object[] { primarySquareButtonTemplate, this }, root = this };
            ((IDataTemplate)primarySquareButtonTemplate).LoadTemplate = primarySquareButtonTemplateLoader.LoadDataTemplate;
            Add("PrimarySquareButtonTemplate", primarySquareButtonTemplate);

            var primarySquareButtonViewCellTemplate = new DataTemplate();
            var primarySquareButtonViewCellTemplateLoader = new PrimarySquareButtonViewCellTemplateLoader { parentValues = new object[] { primarySquareButtonViewCellTemplate, this }, root = this };
            ((IDataTemplate)primarySquareButtonViewCellTemplate).LoadTemplate = primarySquareButtonViewCellTemplateLoader.LoadDataTemplate;
            Add("PrimarySquareButtonViewCellTemplate", primarySquareButtonViewCellTemplate);

            var secondaryRectButtonTemplate = new DataTemplate();
            var secondaryRectButtonTemplateLoader = new SecondaryRectButtonTemplateLoader { parentValues = new object[] { secondaryRectButtonTemplate, this }, root = this };
            ((IDataTemplate)secondaryRectButtonTemplate).LoadTemplate = secondaryRectButtonTemplateLoader.LoadDataTemplate;
            Add("SecondaryRectButtonTemplate", secondaryRectButtonTemplate);

            var secondaryRectButtonViewCellTemplate = new DataTemplate();
            var secondaryRectButtonViewCellTemplateLoader = new SecondaryRectButtonViewCellTemplateLoader { parentValues = new object[] { secondaryRectButtonViewCellTemplate, this }, root = this };
            ((IDataTemplate)secondaryRectButtonViewCellTemplate).LoadTemplate = secondaryRectButtonViewCellTemplateLoader.LoadDataTemplate;
            Add("SecondaryRectButtonViewCellTemplate", secondaryRectButtonViewCellTemplate);

            var secondaryCircleButtonTemplate = new DataTemplate();
            var secondaryCircleButtonTemplateLoader = new SecondaryCircleButtonTemplateLoader { parentValues = new object[] { secondaryCircleButtonTemplate, this }, root = this };
            ((IDataTemplate)secondaryCircleButtonTemplate).LoadTemplate = secondaryCircleButtonTemplateLoader.LoadDataTemplate;
            Add("SecondaryCircleButtonTemplate", secondaryCircleButtonTemplate);

            var secondaryCircleButtonViewCellTemplate = new DataTemplate();
            var secondaryCircleButtonViewCellTemplateLoader = new SecondaryCircleButtonViewCellTemplateLoader { parentValues = new object[] { secondaryCircleButtonViewCellTemplate, this }, root = this };
            ((IDataTemplate)secondaryCircleButtonViewCellTemplate).LoadTemplate = secondaryCircleButtonViewCellTemplateLoader.LoadDataTemplate;
            Add("SecondaryCircleButtonViewCellTemplate", secondaryCircleButtonViewCellTemplate);

            var secondarySquareButtonTemplate = new DataTemplate();
            var secondarySquareButtonTemplateLoader = new SecondarySquareButtonTemplateLoader { parentValues = new object[] { secondarySquareButtonTemplate, this }, root = this };
            ((IDataTemplate)secondarySquareButtonTemplate).LoadTemplate = secondarySquareButtonTemplateLoader.LoadDataTemplate;
            Add("SecondarySquareButtonTemplate", secondarySquareButtonTemplate);

            var secondarySquareButtonViewCellTemplate = new DataTemplate();
            var secondarySquareButtonViewCellTemplateLoader = new SecondarySquareButtonViewCellTemplateLoader { parentValues = new object[] { secondarySquareButtonViewCellTemplate, this }, root = this };
            ((IDataTemplate)secondarySquareButtonViewCellTemplate).LoadTemplate = secondarySquareButtonViewCellTemplateLoader.LoadDataTemplate;
            Add("SecondarySquareButtonViewCellTemplate", secondarySquareButtonViewCellTemplate);

            var tertiaryRectButtonTemplate = new DataTemplate();
            var tertiaryRectButtonTemplateLoader = new TertiaryRectButtonTemplateLoader { parentValues = new object[] { tertiaryRectButtonTemplate, this }, root = this };
            ((IDataTemplate)tertiaryRectButtonTemplate).LoadTemplate = tertiaryRectButtonTemplateLoader.LoadDataTemplate;
            Add("TertiaryRectButtonTemplate", tertiaryRectButtonTemplate);

            var tertiaryRectButtonViewCellTemplate = new DataTemplate();
            var tertiaryRectButtonViewCellTemplateLoader = new TertiaryRectButtonViewCellTemplateLoader { parentValues = new object[] { tertiaryRectButtonViewCellTemplate, this }, root = this };
            ((IDataTemplate)tertiaryRectButtonViewCellTemplate).LoadTemplate = tertiaryRectButtonViewCellTemplateLoader.LoadDataTemplate;
            Add("TertiaryRectButtonViewCellTemplate", tertiaryRectButtonViewCellTemplate);

            var tertiaryCircleButtonTemplate = new DataTemplate();
            var tertiaryCircleButtonTemplateLoader = new TertiaryCircleButtonTemplateLoader { parentValues = new object[] { tertiaryCircleButtonTemplate, this }, root = this };
            ((IDataTemplate)tertiaryCircleButtonTemplate).LoadTemplate = tertiaryCircleButtonTemplateLoader.LoadDataTemplate;
            Add("TertiaryCircleButtonTemplate", tertiaryCircleButtonTemplate);

            var tertiaryCircleButtonViewCellTemplate = new DataTemplate();
            var tertiaryCircleButtonViewCellTemplateLoader = new TertiaryCircleButtonViewCellTemplateLoader { parentValues = new object[] { tertiaryCircleButtonViewCellTemplate, this }, root = this };
            ((IDataTemplate)tertiaryCircleButtonViewCellTemplate).LoadTemplate = tertiaryCircleButtonViewCellTemplateLoader.LoadDataTemplate;
            Add("TertiaryCircleButtonViewCellTemplate", tertiaryCircleButtonViewCellTemplate);

            var tertiarySquareButtonTemplate = new DataTemplate();
            var tertiarySquareButtonTemplateLoader = new TertiarySquareButtonTemplateLoader { parentValues = new object[] { tertiarySquareButtonTemplate, this }, root = this };
            ((IDataTemplate)tertiarySquareButtonTemplate).LoadTemplate = tertiarySquareButtonTemplateLoader.LoadDataTemplate;
            Add("TertiarySquareButtonTemplate", tertiarySquareButtonTemplate);

            var tertiarySquareButtonViewCellTemplate = new DataTemplate();
            var tertiarySquareButtonViewCellTemplateLoader = new TertiarySquareButtonViewCellTemplateLoader { parentValues = new object[] { tertiarySquareButtonViewCellTemplate, this }, root = this };
            ((IDataTemplate)tertiarySquareButtonViewCellTemplate).LoadTemplate = tertiarySquareButtonViewCellTemplateLoader.LoadDataTemplate;
            Add("TertiarySquareButtonViewCellTemplate", tertiarySquareButtonViewCellTemplate);

            var primaryButtonStyleTemplateSelector = new ButtonStyleTemplateSelector
            {
                RectButtonTemplate = (DataTemplate)this["PrimaryRectButtonTemplate"],
                CircleButtonTemplate = (DataTemplate)this["PrimaryCircleButtonTemplate"],
                SquareButtonTemplate = (DataTemplate)this["PrimarySquareButtonTemplate"],
                RectButtonViewCellTemplate = (DataTemplate)this["PrimaryRectButtonViewCellTemplate"],
                CircleButtonViewCellTemplate = (DataTemplate)this["PrimaryCircleButtonViewCellTemplate"],
                SquareButtonViewCellTemplate = (DataTemplate)this["PrimarySquareButtonViewCellTemplate"]
            };
            Add("PrimaryButtonStyleTemplateSelector", primaryButtonStyleTemplateSelector);

            var secondaryButtonStyleTemplateSelector = new ButtonStyleTemplateSelector
            {
                RectButtonTemplate = (DataTemplate)this["SecondaryRectButtonTemplate"],
                CircleButtonTemplate = (DataTemplate)this["SecondaryCircleButtonTemplate"],
                SquareButtonTemplate = (DataTemplate)this["SecondarySquareButtonTemplate"],
                RectButtonViewCellTemplate = (DataTemplate)this["SecondaryRectButtonViewCellTemplate"],
                CircleButtonViewCellTemplate = (DataTemplate)this["SecondaryCircleButtonViewCellTemplate"],
                SquareButtonViewCellTemplate = (DataTemplate)this["SecondarySquareButtonViewCellTemplate"]
            };
            Add("SecondaryButtonStyleTemplateSelector", secondaryButtonStyleTemplateSelector);

            var tertiaryButtonStyleTemplateSelector = new ButtonStyleTemplateSelector
            {
                RectButtonTemplate = (DataTemplate)this["TertiaryRectButtonTemplate"],
                CircleButtonTemplate = (DataTemplate)this["TertiaryCircleButtonTemplate"],
                SquareButtonTemplate = (DataTemplate)this["TertiarySquareButtonTemplate"],
                RectButtonViewCellTemplate = (DataTemplate)this["TertiaryRectButtonViewCellTemplate"],
                CircleButtonViewCellTemplate = (DataTemplate)this["TertiaryCircleButtonViewCellTemplate"],
                SquareButtonViewCellTemplate = (DataTemplate)this["TertiarySquareButtonViewCellTemplate"]
            };
            Add("TertiaryButtonStyleTemplateSelector", tertiaryButtonStyleTemplateSelector);

            var buttonStyleTemplateSelectorSelector = new ButtonStyleTemplateSelectorSelector
            {
                PrimaryButtonTemplateSelector = (DataTemplateSelector)this["PrimaryButtonStyleTemplateSelector"],
                SecondaryButtonTemplateSelector = (DataTemplateSelector)this["SecondaryButtonStyleTemplateSelector"],
                TertiaryButtonTemplateSelector = (DataTemplateSelector)this["TertiaryButtonStyleTemplateSelector"]
            };
            Add("ButtonStyleTemplateSelectorSelector", buttonStyleTemplateSelectorSelector);
        }
    }
}
