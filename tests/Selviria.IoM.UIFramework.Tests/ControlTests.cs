using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.ViewModels;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.Tests;

[Collection(nameof(UiApp))]
public class ControlTests
{
    private readonly UiApp app;

    public ControlTests(UiApp app) => this.app = app;

    [Fact]
    public void TextFieldShowsTextErrorAndPasswordOfItsViewModel()
    {
        var viewModel = new TextFieldViewModel(description: "Name") { Text = "Anna", HelpText = "Your name" };
        // Entry and HintLabel are named elements inside the TextField's own layout.
        var (field, entry, hint) = app.OnMain(() =>
        {
            var textField = new TextField { BindingContext = viewModel };
            return (textField, textField.FindByName<Entry>("Entry"), textField.FindByName<Label>("HintLabel"));
        });

        // Bound properties are read on the main loop, like every access below.
        Assert.Equal("Anna", app.OnMain(() => entry.Text));
        Assert.Equal("Your name", app.OnMain(() => hint.Text));
        Assert.False(app.OnMain(() => entry.IsPassword));

        // With HasError set, the hint shows ErrorText instead of HelpText and turns to the error
        // colour.
        app.OnMain(() =>
        {
            viewModel.ErrorText = "Required";
            viewModel.HasError = true;
            viewModel.IsPassword = true;
        });

        Assert.Equal("Required", app.OnMain(() => hint.Text));
        Assert.Equal(Colors.Error, app.OnMain(() => hint.TextColor));
        Assert.True(app.OnMain(() => entry.IsPassword));

        // Typing flows back into the view model.
        app.OnMain(() => entry.Text = "Berta");
        Assert.Equal("Berta", viewModel.Text);
    }

    [Fact]
    public void TextFieldShowsAnErrorTextSetAfterHasError()
    {
        var viewModel = new TextFieldViewModel(description: "Width");
        var hint = app.OnMain(() => new TextField { BindingContext = viewModel }.FindByName<Label>("HintLabel"));

        // ErrorText is set after HasError is already true, and the hint must still pick it up.
        app.OnMain(() =>
        {
            viewModel.HasError = true;
            viewModel.ErrorText = "Out of range";
        });

        Assert.Equal("Out of range", app.OnMain(() => hint.Text));
    }

    [Fact]
    public void ToIconFontWithoutAColorTakesThePrimaryColor()
    {
        // With a null colour the icon takes Colors.Primary. Glyph, font family and size pass
        // through unchanged.
        var icon = Assert.IsType<FontImageSource>(app.OnMain(() => Icons.ADD.ToIconFont("UIFrameworkIcons", null, 32d)));
        Assert.Equal((Icons.ADD, "UIFrameworkIcons", Colors.Primary, 32d), (icon.Glyph, icon.FontFamily, icon.Color, icon.Size));
    }
}
