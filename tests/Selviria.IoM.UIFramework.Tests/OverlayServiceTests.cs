using Selviria.IoM.UIFramework.Commands;
using Selviria.IoM.UIFramework.Services;
using Selviria.IoM.UIFramework.Setup;
using Selviria.IoM.UIFramework.ViewModels.ItemSelection;
using Selviria.IoM.UIFramework.ViewModels.Overlays;
using Xamarin.Essentials.Implementation;
using Xamarin.Forms;
using Xamarin.Forms.Headless;

namespace Selviria.IoM.UIFramework.Tests;

[Collection(nameof(UiApp))]
public class OverlayServiceTests
{
    private readonly UiApp app;
    /// <summary>
    /// The test assembly is in LookupAssemblies so that the ViewProvider on NoteSheetView is found.
    /// xUnit creates a new service for each test.
    /// </summary>
    private readonly OverlayService overlayService = new OverlayService(new UiFrameworkConfig { LookupAssemblies = { typeof(OverlayServiceTests).Assembly } });

    public OverlayServiceTests(UiApp app) => this.app = app;

    /// <summary>
    /// The stack is copied to a list on the main loop so it can be read from the test thread.
    /// </summary>
    private IReadOnlyList<Page> ModalStack => app.OnMain(() => Application.Current.MainPage.Navigation.ModalStack.ToList());

    /// <summary>
    /// Shows the overlay and gives its page a size, as the phone's screen does, so it animates in.
    /// </summary>
    private async Task<OverlayPage> Show(IOverlayViewModel viewModel)
    {
        await overlayService.ShowOverlay(viewModel);
        // The overlay just shown is the topmost modal page.
        var page = (OverlayPage)ModalStack.Last();
        app.OnMain(() => page.Layout(new Rectangle(0, 0, 360, 640)));
        // This lets the animation run before the page is returned.
        app.WaitForIdle();
        return page;
    }

    [Fact]
    public async Task ShowsADialogAndClosesIt()
    {
        var dialog = new DefaultDialogViewModel("Delete profile?", "It cannot be restored.", primaryButtonText: "Delete");

        // A dialog view model opens as a DialogPage with an InformationPlateView as its content.
        var page = Assert.IsType<DialogPage>(await Show(dialog));
        Assert.IsType<InformationPlateView>(app.OnMain(() => page.DialogContent));
        Assert.Contains("Delete profile?", Screen.Render());

        await overlayService.CloseOverlay(dialog);
        app.WaitForIdle();
        Assert.Empty(ModalStack);
    }

    [Fact]
    public async Task AButtonsOverlayCommandRunsThenClosesTheOverlay()
    {
        var deleted = false;
        var dialog = new DefaultDialogViewModel("Delete profile?",
            primaryButtonText: "Delete",
            primaryButtonCommand: new OverlayCommand(_ => { deleted = true; return Task.CompletedTask; }),
            secondaryButtonText: "Keep",
            secondaryButtonCommand: new OverlayCommand(closeType: OverlayCloseType.DO_NOT_CLOSE));
        await Show(dialog);

        Screen.Tap("Keep");
        app.WaitForIdle();
        Assert.Single(ModalStack);

        // "Delete" has the default close type, so it runs its command and then closes the dialog.
        Screen.Tap("Delete");
        app.WaitForIdle();
        Assert.True(deleted);
        Assert.Empty(ModalStack);
    }

    [Fact]
    public async Task ShowsABottomSheetWithTheViewMadeForItsViewModel()
    {
        var sheet = new NoteSheetViewModel();

        // The sheet's content is the view that the ViewProvider attribute ties to
        // NoteSheetViewModel.
        var page = Assert.IsType<BottomSheetPage>(await Show(sheet));
        Assert.IsType<NoteSheetView>(app.OnMain(() => page.SheetContent));

        // The back button closes the sheet.
        Screen.Back();
        app.WaitForIdle();
        Assert.Empty(ModalStack);
    }

    [Fact]
    public async Task AnOverlayCommandOfAButtonOfTheOverlayClosesIt()
    {
        var sheet = new NoteSheetViewModel();
        await Show(sheet);

        // An OverlayCommand on a button inside the sheet closes that sheet.
        app.OnMain(() => { sheet.Done.ClickCommand.Execute(null); return true; });
        app.WaitForIdle();
        Assert.Empty(ModalStack);
    }

    [Fact]
    public async Task ASelectValueFieldTakesTheValuePickedInItsBottomSheet()
    {
        var field = new UnitFieldViewModel(overlayService);

        // This is not awaited yet, because picking completes only once a value is tapped in the
        // sheet it opens.
        var picking = field.HandleFocused();
        // WaitFor does not assert, so the Single below is what fails if the sheet never opened.
        await WaitFor(() => ModalStack.Count == 1);
        var page = (OverlayPage)ModalStack.Single();
        app.OnMain(() => page.Layout(new Rectangle(0, 0, 360, 640)));
        app.WaitForIdle();
        // A select-value field shows its values in a bottom sheet with a navigation bar.
        Assert.IsType<BottomSheetWithNavigationBarPage>(page);
        Assert.Contains("Imperial", Screen.Render());

        Screen.Tap("Imperial");
        // Tapping a value completes the pick, sets the field's text and closes the sheet.
        await picking;
        app.WaitForIdle();

        Assert.Equal("Imperial", field.Text);
        Assert.Empty(ModalStack);
    }

    /// <summary>
    /// This polls up to 200 times at 25 ms intervals, about 5 s in all, and returns without failing
    /// if the condition never holds.
    /// </summary>
    private static async Task WaitFor(Func<bool> condition)
    {
        for (var i = 0; i < 200 && !condition(); i++)
            await Task.Delay(25);
    }

    [Fact]
    public async Task RefusesAnOverlayNoViewIsMadeFor()
    {
        // A plain BottomSheetViewModel has no view tied to it, so showing it throws.
        await Assert.ThrowsAsync<InvalidOperationException>(() => overlayService.ShowOverlay(new BottomSheetViewModel()));
    }
}

public sealed class UnitFieldViewModel : SelectValueFieldViewModel<string>
{
    /// <summary>
    /// The values sheet is titled "Units".
    /// </summary>
    public UnitFieldViewModel(IOverlayService overlayService) : base(overlayService, new MainThreadImplementation(), "Units")
    {
    }

    /// <summary>
    /// "Metric" and "Imperial" are offered in this order.
    /// </summary>
    public override Task<IList<string>> LoadValues() => Task.FromResult<IList<string>>(new List<string> { "Metric", "Imperial" });

    public override SelectValueItemViewModel CreateItemViewModel(string value) => new SelectValueItemViewModel(value);
}

public sealed class NoteSheetViewModel : BottomSheetViewModel
{
    /// <summary>
    /// Its OverlayCommand keeps the default close type, so clicking Done closes the sheet.
    /// </summary>
    public ViewModels.Buttons.IButtonViewModel Done { get; } = new ViewModels.Buttons.ButtonViewModel("Done") { ClickCommand = new OverlayCommand() };
}

/// <summary>
/// This ties the view to NoteSheetViewModel for the overlay service.
/// </summary>
[Attributes.ViewProvider(typeof(NoteSheetViewModel))]
public sealed class NoteSheetView : ContentView
{
    public NoteSheetView() => Content = new Label { Text = "A note" };
}
