using System.ComponentModel;
using SpreaderToolbox.Attributes;
using SpreaderToolbox.Core.Models.Features;
using SpreaderToolbox.ViewModels.DiaryFolder;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.DiaryFolder;

/// <summary>
///     A page that shows an overview of all Easymix data.
/// </summary>
[XamlCompilation(XamlCompilationOptions.Compile)]
[Feature(FeatureType.EasyMixViewPage)]
public partial class EasyMixOverviewPage : BaseContentPage
{
    #region Private

    /// <summary>
    ///     Position of the slider.
    /// </summary>
    private double _yActualPosition;

    /// <summary>
    ///     Slider maximum upper bounding box.
    /// </summary>
    private double _yMaxUp;

    /// <summary>
    ///     Slider maximum down bounding box.
    /// </summary>
    private double _yMaxDown;

    /// <summary>
    ///     Step size of Pan gesture.
    /// </summary>
    private double _steps;

    /// <summary>
    ///     If the Sliders pan gesture is used this is true.
    /// </summary>
    private bool _isMoved;

    #endregion

    /// <summary>
    ///     Initializes a new instance of the <see cref="EasyMixOverviewPage" /> class.
    /// </summary>
    public EasyMixOverviewPage()
    {
        InitializeComponent();

        var displayInfo = DeviceDisplay.MainDisplayInfo;
        var height = displayInfo.Height;
        // The bar and its layout get 58% of the screen height in device-independent units, e.g.
        // 2400 px at density 3 gives 800, so 464.
        easymix.HeightRequest = (height / displayInfo.Density) * .58;
        easymixLayout.HeightRequest = (height / displayInfo.Density) * .58;

        // -1 means "not yet measured"; the drag handler fills these on its first update.
        _yMaxDown = -1;
        _yMaxUp = -1;
        _yActualPosition = -1;
    }

    /// <summary>
    ///     Gets called when the Pan gesture updates.
    /// </summary>
    /// <param name="sender"> sender. </param>
    /// <param name="e"> eventargs. </param>
    private void PanGestureRecognizer_PanUpdated(object sender, PanUpdatedEventArgs e)
    {
        if (e.StatusType == GestureStatus.Running)
        {
            // Only the sign of TotalY is used, so each update moves one unit whatever the drag
            // distance.
            var pointerAdjustment = 1;

            if (e.TotalY == 0)
            {
                pointerAdjustment = 0;
            }
            else if (e.TotalY < 0)
            {
                pointerAdjustment *= -1;
            }

            // Set before the label text changes so vkLabel_PropertyChanged does not move the
            // slider again.
            _isMoved = true;

            var adjustment = (double)0;
            var grid = sender as Grid;

            if (_yActualPosition == -1)
            {
                _yActualPosition = grid.Bounds.Center.Y;
                // The bar is split into 60 drop-point steps, e.g. 464 / 60 ≈ 7.73 per step.
                _steps = easymix.HeightRequest / 60;
            }

            if ((_yActualPosition == _yMaxUp && pointerAdjustment < 0) || (_yActualPosition == _yMaxDown && pointerAdjustment > 0))
            {
                _isMoved = false;
                return;
            }

            var virtHeight = easymix.Height / 2;

            if (_yMaxDown == -1 && _yMaxUp == -1)
            {
                // Limits run from 0 at the top to the full rendered bar height at the bottom.
                _yMaxUp = virtHeight - virtHeight;
                _yMaxDown = virtHeight + virtHeight;
            }

            if ((_yActualPosition + pointerAdjustment) > _yMaxDown)
            {
                adjustment = _yMaxDown - _yActualPosition;
                _yActualPosition += adjustment;
            }

            if ((_yActualPosition + pointerAdjustment) < _yMaxUp)
            {
                adjustment = _yMaxUp - _yActualPosition;
                _yActualPosition += adjustment;
            }

            if (adjustment != 0)
            {
                grid.TranslationY += adjustment;
            }
            else
            {
                grid.TranslationY += pointerAdjustment;
                _yActualPosition += pointerAdjustment;
            }

            // The top gives 60 and the bottom 0, e.g. position 232 at 7.73 per step gives 30.
            vkLabel.Text = ((int)(60 - (_yActualPosition / _steps))).ToString();
            (BindingContext as EasyMixOverviewPageViewModel).vkValue = (int)(60 - (_yActualPosition / _steps));
            _isMoved = false;
        }
    }

    /// <summary>
    ///     Gets invoked when Text property of vkLabel is changed.
    /// </summary>
    /// <param name="sender"> object sender. </param>
    /// <param name="e"> Eventargs. </param>
    private void vkLabel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName.Equals("Text") && !_isMoved)
        {
            // Unparsable text leaves vk at 0.
            _ = int.TryParse((sender as Label).Text, out var vk);

            // Update step value.
            _steps = easymix.HeightRequest / 60;

            var moveTo = _steps * 30;

            // Calcuate new position of slider.
            var test = vk * _steps;
            // Translation is taken from the middle, so 30 gives 0 and 45 gives -116 at 7.73 per
            // step.
            slider.TranslationY = moveTo - test;

            // Set Yposition to the new position.
            _yActualPosition = moveTo + (moveTo - test);
        }
    }
}
