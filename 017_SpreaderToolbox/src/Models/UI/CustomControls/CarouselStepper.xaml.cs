/*
 * Draws a horizontal row of five small rounded boxes as a position indicator around the centre box
 * (index 2), which is always painted orange. Each other box is painted grey when CheckIfIsVisible
 * allows it, or otherwise in TransparentColor, so it keeps its place in the row. Setting ItemCount
 * rebuilds all five boxes through InitializeComponent, which applies the init rules. Setting
 * CurrentIndex only recolours the boxes that already exist, through ChangedCurrentIndex, so the
 * indicator shows nothing until ItemCount has been set at least once.
 */
namespace SpreaderToolbox.Models.UI.CustomControls;

using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

public class CarouselStepper : StackLayout
{
    public static readonly BindableProperty ItemCountProperty = BindableProperty.Create(
        nameof(ItemCount),
        typeof(int),
        typeof(CarouselStepper),
        0,
        BindingMode.OneWay,
        propertyChanged: ItemCountPropertyChanged);

    public int ItemCount
    {
        get => (int)this.GetValue(ItemCountProperty);
        set => this.SetValue(ItemCountProperty, value);
    }

    /// <summary>
    /// Item count property changed.
    /// </summary>
    /// <param name="bindable">Bindable.</param>
    /// <param name="oldValue">Old value.</param>
    /// <param name="newValue">New value.</param>
    private static void ItemCountPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((CarouselStepper)bindable).ItemCount = (int)newValue;
    }

    public static readonly BindableProperty CurrentIndexProperty = BindableProperty.Create(
    nameof(CurrentIndex),
    typeof(int),
    typeof(CarouselStepper),
    0,
    BindingMode.OneWay,
    propertyChanged: CurrentIndexPropertyChanged);

    public int CurrentIndex
    {
        get => (int)this.GetValue(CurrentIndexProperty);
        set => this.SetValue(CurrentIndexProperty, value);
    }

    /// <summary>
    /// Current index property changed.
    /// </summary>
    /// <param name="bindable">Bindable.</param>
    /// <param name="oldValue">Old value.</param>
    /// <param name="newValue">New value.</param>
    private static void CurrentIndexPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((CarouselStepper)bindable).CurrentIndex = (int)newValue;
    }

    /// <summary>
    /// Default for TransparentColor, the colour that hidden boxes get so they still take up their
    /// slot in the row.
    /// </summary>
    private static readonly Color TRANSPARENT_BACKGROUND_COLOR = Color.FromHex("#ebebeb");

    public static readonly BindableProperty TransparentColorProperty = BindableProperty.Create(
        nameof(TransparentColor),
        typeof(Color),
        typeof(CarouselStepper),
        TRANSPARENT_BACKGROUND_COLOR,
        BindingMode.OneWay);

    public Color TransparentColor
    {
        get => (Color)this.GetValue(TransparentColorProperty);
        set => this.SetValue(TransparentColorProperty, value);
    }

    /// <summary>
    /// Property names are compared as strings here, so this override reacts to changes to ItemCount
    /// and CurrentIndex whether they come from the CLR setters or from bindings.
    /// </summary>
    protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        // A new ItemCount clears the children and builds all five boxes again, so any earlier
        // colouring is replaced; boxes 0 and 1 still follow the current CurrentIndex.
        if (propertyName?.Equals(nameof(this.ItemCount)) == true)
        {
            this.InitializeComponent();
        }

        // A new CurrentIndex changes only the colours of the existing children; with no children
        // yet, nothing happens.
        if (propertyName?.Equals(nameof(this.CurrentIndex)) == true)
        {
            this.ChangedCurrentIndex();
        }
    }
    /// <summary>
    /// Initializes the component.
    /// </summary>
    private void InitializeComponent()
    {
        this.Children.Clear();

        this.HorizontalOptions = LayoutOptions.CenterAndExpand;
        this.VerticalOptions = LayoutOptions.Center;
        this.Orientation = StackOrientation.Horizontal;

        for (var i = 0; i < 5; i++)
        {
            var box = new BoxView { CornerRadius = 3, HeightRequest = 6, WidthRequest = 6 };

            if (this.CheckIfIsVisible(i))
            {
                switch (i)
                {
                    case 0:
                        box.BackgroundColor = Color.FromHex("#88707070");
                        break;
                    case 1:
                        box.BackgroundColor = Color.FromHex("#707070");
                        break;
                    case 2:
                        box.BackgroundColor = Color.FromHex("#fe6a00");
                        break;
                    case 3:
                        box.BackgroundColor = Color.FromHex("#707070");
                        break;
                    case 4:
                        box.BackgroundColor = Color.FromHex("#88707070");
                        break;
                }

            }
            else
            {
                switch (i)
                {
                    case 0:
                        box.BackgroundColor = this.TransparentColor;
                        break;
                    case 1:
                        box.BackgroundColor = this.TransparentColor;
                        break;
                    case 3:
                        box.BackgroundColor = this.TransparentColor;
                        break;
                    case 4:
                        box.BackgroundColor = this.TransparentColor;
                        break;
                }
            }

            this.Children.Add(box);
        }

    }

    /// <summary>
    /// Check if is visible.
    /// </summary>
    /// <param name="index">Index.</param>
    /// <returns>The if is visible.</returns>
    private bool CheckIfIsVisible(int index, bool init = true)
    {
        // Always visible
        if (index == 2)
        {
            return true;
        }

        // visible in init state
        if (init && index == 3 && this.ItemCount >= 2)
        {
            return true;
        }

        // visible in init state
        if (init && index == 4 && this.ItemCount >= 3)
        {
            return true;
        }

        // Show box 0 if index of currently clicked item is 2 or higher
        if (index == 0 && this.CurrentIndex >= 2)
        {
            return true;
        }

        // Show box 1 if index of currently clicked item is 1 or higher
        if (index == 1 && this.CurrentIndex >= 1)
        {
            return true;
        }

        // Show box 3 if more than one item remains from the currently shown item on and not in init state.
        if (index == 3 && (this.ItemCount - this.CurrentIndex) > 1 && !init)
        {
            return true;
        }

        // Show box 4 if more than two items remain from the currently shown item on and not in init state.
        if (index == 4 && (this.ItemCount - this.CurrentIndex) > 2 && !init)
        {
            return true;
        }

        // Example after a CurrentIndex change, with ItemCount 4 and CurrentIndex 2: box 0 shows (2
        // ≥ 2), box 1 shows (2 ≥ 1), box 3 shows (4 − 2 = 2 > 1), and box 4 falls through to here,
        // since 2 is not greater than 2.
        return false;
    }

    /// <summary>
    /// Changeds the index of the current.
    /// </summary>
    private void ChangedCurrentIndex()
    {
        // Passes init false, so boxes 3 and 4 depend on how many items remain from CurrentIndex
        // onward rather than on ItemCount alone.
        for (var i = 0; i < this.Children.Count; i++)
        {
            if (this.CheckIfIsVisible(i, false))
            {
                switch (i)
                {
                    case 0:
                        this.Children[i].BackgroundColor = Color.FromHex("#88707070");
                        break;
                    case 1:
                        this.Children[i].BackgroundColor = Color.FromHex("#707070");
                        break;
                    case 2:
                        this.Children[i].BackgroundColor = Color.FromHex("#fe6a00");
                        break;
                    case 3:
                        this.Children[i].BackgroundColor = Color.FromHex("#707070");
                        break;
                    case 4:
                        this.Children[i].BackgroundColor = Color.FromHex("#88707070");
                        break;
                }

            }
            else
            {
                // Box 2 needs no case here because CheckIfIsVisible always returns true for it.
                switch (i)
                {
                    case 0:
                        this.Children[i].BackgroundColor = this.TransparentColor;
                        break;
                    case 1:
                        this.Children[i].BackgroundColor = this.TransparentColor;
                        break;
                    case 3:
                        this.Children[i].BackgroundColor = this.TransparentColor;
                        break;
                    case 4:
                        this.Children[i].BackgroundColor = this.TransparentColor;
                        break;
                }
            }
        }
    }
}
