using System.Reflection;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selviria.IoM.UIFramework.Tests;

[Collection(nameof(UiApp))]
public class ControlTests
{
    private readonly UiApp app;

    public ControlTests(UiApp app) => this.app = app;

    public static IEnumerable<object[]> XamlTypes() => typeof(Project).Assembly.GetTypes()
        .Where(type => type.GetCustomAttribute<XamlFilePathAttribute>() != null && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
        .Select(type => new object[] { type.Name });

    [Theory]
    [MemberData(nameof(XamlTypes))]
    public void EachControlsXamlLoads(string typeName)
    {
        var type = typeof(Project).Assembly.GetTypes().Single(t => t.Name == typeName && t.GetCustomAttribute<XamlFilePathAttribute>() != null);
        var control = app.OnMain(() => Activator.CreateInstance(type));
        Assert.IsAssignableFrom(type, control);
    }

    [Fact]
    public void TextFieldShowsTextErrorAndPasswordOfItsViewModel()
    {
        var viewModel = new TextFieldViewModel(description: "Name") { Text = "Anna", HelpText = "Your name" };
        var (field, entry, hint) = app.OnMain(() =>
        {
            var textField = new TextField { BindingContext = viewModel };
            return (textField, textField.FindByName<Entry>("Entry"), textField.FindByName<Label>("HintLabel"));
        });

        Assert.Equal("Anna", app.OnMain(() => entry.Text));
        Assert.Equal("Your name", app.OnMain(() => hint.Text));
        Assert.False(app.OnMain(() => entry.IsPassword));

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
    public void ToIconFontTakesEveryCallForm()
    {
        void AssertIcon(ImageSource source, string font, Color color, double size)
        {
            var icon = Assert.IsType<FontImageSource>(source);
            Assert.Equal((Icons.ADD, font, color, size), (icon.Glyph, icon.FontFamily, icon.Color, icon.Size));
        }

        app.OnMain(() =>
        {
            AssertIcon(Icons.ADD.ToIconFont(), FrameworkFonts.ICON_FONT_NAME, Colors.Primary, 24);
            AssertIcon(Icons.ADD.ToIconFont("myspreader_iconfont"), "myspreader_iconfont", Colors.Primary, 24);
            AssertIcon(Icons.ADD.ToIconFont("UIFrameworkIcons", Colors.Error), "UIFrameworkIcons", Colors.Error, 24);
            AssertIcon(Icons.ADD.ToIconFont("UIFrameworkIcons", null, 32d), "UIFrameworkIcons", Colors.Primary, 32);
            AssertIcon(Icons.ADD.ToIconFont(iconFont: "myspreader_iconfont", color: Color.Red, size: 40), "myspreader_iconfont", Color.Red, 40);
            AssertIcon(Icons.ADD.ToIconFont(size: 20, color: Color.Blue), FrameworkFonts.ICON_FONT_NAME, Color.Blue, 20);
            AssertIcon(Icons.ADD.ToIconFont(color: null), FrameworkFonts.ICON_FONT_NAME, Colors.Primary, 24);
            AssertIcon(IconFontExtensions.ToIconFont(Icons.ADD, "UIFrameworkIcons", null, 24), "UIFrameworkIcons", Colors.Primary, 24);
        });
    }
}
