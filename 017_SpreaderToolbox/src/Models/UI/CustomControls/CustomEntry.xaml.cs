/*
 * An Entry subclass that adds three bindable properties: Elevation, UnderlineVisible and
 * TextGravityFlag. The class only stores these values and reads none of them itself, so their
 * effect depends entirely on whatever renders or inspects the control. Each change callback writes
 * the new value back through the CLR setter, which stores the value it already holds.
 */
namespace SpreaderToolbox.Models.UI.CustomControls;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

public class CustomEntry : Entry
{
    /// <summary>
    /// Integer elevation with a default of 0; it is one-way, so values flow from the binding source
    /// into the control only.
    /// </summary>
    public static readonly BindableProperty ElevationProperty = BindableProperty.Create(
        nameof(Elevation),
        typeof(int),
        typeof(CustomEntry),
        0,
        BindingMode.OneWay,
        propertyChanged: ElevationPropertyChanged);

    public int Elevation
    {
        get => (int)this.GetValue(ElevationProperty);
        set => this.SetValue(ElevationProperty, value);
    }

    /// <summary>
    /// Elevation property changed.
    /// </summary>
    /// <param name="bindable">Bindable.</param>
    /// <param name="oldValue">Old value.</param>
    /// <param name="newValue">New value.</param>
    private static void ElevationPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((CustomEntry)bindable).Elevation = (int)newValue;
    }


    /// <summary>
    /// Defaults to true, so the underline counts as visible unless a binding or caller sets it to
    /// false.
    /// </summary>
    public static readonly BindableProperty UnderlineVisibleProperty = BindableProperty.Create(
    nameof(UnderlineVisible),
    typeof(bool),
    typeof(CustomEntry),
    true,
    BindingMode.OneWay,
    propertyChanged: UnderlineVisiblePropertyChanged);

    public bool UnderlineVisible
    {
        get => (bool)this.GetValue(UnderlineVisibleProperty);
        set => this.SetValue(UnderlineVisibleProperty, value);
    }

    /// <summary>
    /// Underline visible property changed.
    /// </summary>
    /// <param name="bindable">Bindable.</param>
    /// <param name="oldValue">Old value.</param>
    /// <param name="newValue">New value.</param>
    private static void UnderlineVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((CustomEntry)bindable).UnderlineVisible = (bool)newValue;
    }


    /// <summary>
    /// A plain int with a default of 0; this class gives no meaning to particular values.
    /// </summary>
    public static readonly BindableProperty TextGravityFlagProperty = BindableProperty.Create(
    nameof(TextGravityFlag),
    typeof(int),
    typeof(CustomEntry),
    0,
    BindingMode.OneWay,
    propertyChanged: TextGravityFlagPropertyChanged);

    public int TextGravityFlag
    {
        get => (int)this.GetValue(TextGravityFlagProperty);
        set => this.SetValue(TextGravityFlagProperty, value);
    }

    /// <summary>
    /// Text gravity flag property changed.
    /// </summary>
    /// <param name="bindable">Bindable.</param>
    /// <param name="oldValue">Old value.</param>
    /// <param name="newValue">New value.</param>
    private static void TextGravityFlagPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((CustomEntry)bindable).TextGravityFlag = (int)newValue;
    }

    public CustomEntry()
    {
    }
}
