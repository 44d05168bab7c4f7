/*
 * Checks the EasyCheck overlay in two ways. The first builds the image view directly on the main
 * loop and compares its final image, byte for byte, with the bytes of a plain red bitmap. The
 * second opens the image page through navigation and gives its view model a background and
 * predicted tiles. It then waits until the diary state holds a process id and the file service
 * holds the gray AI image stored under that id.
 */
using SkiaSharp;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.DependencyServices.StateServiceInterface;
using SpreaderToolbox.Models.UI.CustomControls;
using SpreaderToolbox.ViewModels.OptimizationFolder.CameraFolder;
using SpreaderToolbox.Views.OptimizationFolder.CameraFolder;
using Xamarin.Forms;

namespace SpreaderToolbox.Tests.Views;

/// <summary>
/// The EasyCheck result image: the photo with the predicted tiles laid over it.
/// </summary>
public class EasyCheckImageTests
{
    private static readonly SharedToolbox Toolbox = SharedToolbox.Instance;

    /// <summary>
    /// Every test bitmap is 256 by 256 and one colour throughout, and both tests size the view to
    /// 256 too, so a single predicted tile covers the whole view.
    /// </summary>
    private static SKBitmap Filled(SKColor color)
    {
        var bitmap = new SKBitmap(256, 256);
        bitmap.Erase(color);
        return bitmap;
    }

    [Fact]
    public void The_final_image_holds_the_predicted_tiles_over_the_photo()
    {
        // One photo of a single tile; the prediction covers it whole.
        using var expected = Filled(SKColors.Red);
        var finalImage = Toolbox.App.OnMain(() =>
        {
            var view = new EasycheckImageView { WidthRequest = 256, HeightRequest = 256 };
            view.ColoredBackGroundImage = Filled(SKColors.Blue);
            view.PredictedImages = new[] { Filled(SKColors.Red) };
            return view.FinalImage;
        });

        Assert.Equal(expected.Bytes, finalImage);
    }

    [Fact]
    public async Task The_image_page_stores_the_final_image_for_the_feedback_to_name()
    {
        var page = await Toolbox.Open("/NavigationPage/" + nameof(ImagePage));
        var viewModel = Assert.IsType<ImagePageViewModel>(page.BindingContext);
        var diaryState = Toolbox.Resolve<IDiaryStateService>();
        Toolbox.Until(() => !viewModel.IsRunning);
        Toolbox.App.OnMain(() =>
        {
            // Sized as a phone's layout would size it; the headless page lays out no size.
            var view = page.FindByName<EasycheckImageView>("EasycheckImageView");
            view.WidthRequest = view.HeightRequest = 256;
            diaryState.InitializeEasyCheckState();
            // Cleared after the state is initialized, so the wait below passes only once setting
            // the images has led to a new id being stored.
            diaryState.easycheckState.guidProc = null;
            viewModel.ColoredBackGroundImage = Filled(SKColors.Blue);
            viewModel.PredictedImages = new[] { Filled(SKColors.Red) };
            return true;
        });

        Toolbox.Until(() => viewModel.FullImage != null && diaryState.easycheckState.guidProc != null);
        Toolbox.Until(() => Toolbox.Resolve<IFileService>().LoadMaterialImage("image_" + diaryState.easycheckState.guidProc + "_gray_ai.jpeg")?.Length > 0);
    }
}
