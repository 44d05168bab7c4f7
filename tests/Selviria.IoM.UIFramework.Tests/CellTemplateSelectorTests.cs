using Selviria.IoM.UIFramework.Enums;
using Selviria.IoM.UIFramework.TemplateSelectors;
using Selviria.IoM.UIFramework.ViewModels.Buttons;
using Selviria.IoM.UIFramework.ViewModels.CheckboxAndRadio;
using Selviria.IoM.UIFramework.ViewModels.Section;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.Tests;

/// <summary>
/// This class shares the one UiApp with the other UI test classes, and classes in one collection do
/// not run in parallel.
/// </summary>
[Collection(nameof(UiApp))]
public class CellTemplateSelectorTests
{
    private readonly UiApp app;

    public CellTemplateSelectorTests(UiApp app) => this.app = app;

    /// <summary>
    /// The selector comes from the app's merged resources. It and the views it makes are created on
    /// the main loop.
    /// </summary>
    private object ContentFor(object cellViewModel, BindableObject container) => app.OnMain(() =>
    {
        Application.Current.Resources.TryGetValue("CellTemplateSelector", out var selector);
        return ((DataTemplateSelector)selector).SelectTemplate(cellViewModel, container).CreateContent();
    });

    [Fact]
    public void PicksTheViewForEachCellViewModel()
    {
        // Inside a StackLayout the selector returns the view itself.
        var stack = app.OnMain(() => new StackLayout());

        Assert.IsType<SectionHeaderCell>(ContentFor(new SectionHeaderCellViewModel("Header"), stack));
        Assert.IsType<SectionItemCell>(ContentFor(new SectionItemCellViewModel("Item"), stack));
        Assert.IsType<Checkbox>(ContentFor(new CheckboxViewModel("Check"), stack));
        Assert.IsType<Radio>(ContentFor(new RadioViewModel("Radio"), stack));
        Assert.IsType<SecondaryRectButton>(ContentFor(new ButtonItemViewModel("Go", buttonStyle: ButtonStyle.SECONDARY), stack));
        Assert.IsType<TertiarySquareButton>(ContentFor(new SquareButtonItemViewModel("Go", buttonStyle: ButtonStyle.TERTIARY), stack));
    }

    [Fact]
    public void GivesCellsInAListView()
    {
        var list = app.OnMain(() => new ListView());

        // Inside a ListView the same view model gives a ViewCell that wraps the view.
        var cell = Assert.IsType<ViewCell>(ContentFor(new CheckboxViewModel("Check"), list));
        Assert.IsType<Checkbox>(app.OnMain(() => cell.View));
        // A circle button view model built with null also yields a ViewCell.
        Assert.IsType<ViewCell>(ContentFor(new CircleButtonItemViewModel(null), list));
    }

    [Fact]
    public void RefusesAnUnknownViewModel()
    {
        // A type the selector has no template for raises an ArgumentException.
        Assert.Throws<ArgumentException>(() => ContentFor(new object(), app.OnMain(() => new StackLayout())));
    }
}
