/*
 * A CustomEntry that opens a numeric keyboard and withholds some text changes from the base
 * OnTextChanged. Changes whose text ends in a comma or period, changes to null, and changes that
 * repeat the old text are not passed to the base handler.
 */
namespace SpreaderToolbox.Models.UI.CustomControls;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

public class CustomNumericEntry : CustomEntry
{
    public CustomNumericEntry() : base()
    {
        this.Keyboard = Keyboard.Numeric;
    }

    /// <summary>
    /// AllowNegative and AllowFraction are stored here, but no code in this class reads them.
    /// </summary>
    public static BindableProperty AllowNegativeProperty = BindableProperty.Create(
        nameof(AllowNegative),
        typeof(bool),
        typeof(CustomNumericEntry),
        false,
        BindingMode.OneWay);

    public bool AllowNegative
    {
        get => (bool)this.GetValue(AllowNegativeProperty);
        set => this.SetValue(AllowNegativeProperty, value);
    }

    public static BindableProperty AllowFractionProperty = BindableProperty.Create(
    nameof(AllowFraction),
    typeof(bool),
    typeof(CustomNumericEntry),
    false,
    BindingMode.OneWay);

    public bool AllowFraction
    {
        get => (bool)this.GetValue(AllowFractionProperty);
        set => this.SetValue(AllowFractionProperty, value);
    }

    protected override void OnTextChanged(string oldValue, string newValue)
    {
        // A value such as "3," or "4." does not reach the base handler.
        if (newValue?.EndsWith(",") == true || newValue?.EndsWith(".") == true)
        { 
            return;
        }

        if (newValue == null)
        {
            return;
        }

        // A change to the same text as before is swallowed; a null old value always passes this
        // check.
        if (oldValue != null && oldValue.Equals(newValue))
        {
            return;
        }

        base.OnTextChanged(oldValue, newValue);
    }
}
