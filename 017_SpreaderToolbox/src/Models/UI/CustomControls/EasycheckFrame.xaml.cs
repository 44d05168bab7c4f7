/*
 * A Frame that turns green when IsValidValue becomes true and red when it becomes false. A null
 * value leaves the background colour unchanged.
 */
namespace SpreaderToolbox.Models.UI.CustomControls;

using Xamarin.Forms;

public class EasycheckFrame : Frame
{
    /// <summary>
    /// Defaults to null, so the frame keeps its own background until a true or false value arrives.
    /// </summary>
    public static readonly BindableProperty IsValidValueProperty = BindableProperty.Create(
    nameof(IsValidValue),
    typeof(bool?),
    typeof(Frame),
    null,
    BindingMode.OneWay,
    propertyChanged: IsValidValuePropertyChanged);

    public bool? IsValidValue
    {
        get => (bool?)this.GetValue(IsValidValueProperty);
        set => this.SetValue(IsValidValueProperty, value);
    }

    /// <summary>
    /// Is valid property changed.
    /// </summary>
    /// <param name="bindable">Bindable.</param>
    /// <param name="oldValue">Old value.</param>
    /// <param name="newValue">New value.</param>
    private static void IsValidValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var finishedFrame = (EasycheckFrame)bindable;

        finishedFrame.IsValidValue = (bool?)newValue;

        if (finishedFrame.IsValidValue.HasValue)
        {
            if (finishedFrame.IsValidValue.Value)
            {
                finishedFrame.BackgroundColor = Color.Green;
            }
            else
            {
                finishedFrame.BackgroundColor = Color.Red;
            }
        }
    }
}
