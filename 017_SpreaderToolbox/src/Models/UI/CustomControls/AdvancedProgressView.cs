/*
 * Draws a horizontal step indicator as a row of dots joined by thin lines, rebuilt from scratch
 * whenever the count, the current step or the colour changes. The three bindable properties only
 * store values. OnPropertyChanged recognises their names and calls the redraw, which clears the
 * children and adds one dot per step, with a line before every dot after the first. Steps up to
 * the current one use the chosen colour and later ones light grey, and the current step's dot is
 * drawn larger.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace SpreaderToolbox.Models.UI.CustomControls
{
    public class AdvancedProgressView : StackLayout
    {
        /// <summary>
        /// Colour of the lines and dots for steps after the current one.
        /// </summary>
        private readonly Color inactiveColor = Color.LightGray;

        #region ActualCount

        /// <summary>
        /// The ActualCount bindable property.
        /// </summary>
        public static readonly BindableProperty ActualCountProperty = BindableProperty.Create(
            "ActualCount",
            typeof(int),
            typeof(AdvancedProgressView),
            default(int),
            BindingMode.TwoWay,
            propertyChanged: ActualCountPropertyChanged);

        public int ActualCount
        {
            get { return (int)GetValue(ActualCountProperty); }
            set { SetValue(ActualCountProperty, value); }
        }

        /// <summary>
        /// Assigns the value the property already holds; the redraw is triggered from
        /// OnPropertyChanged, not here.
        /// </summary>
        private static void ActualCountPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var ctrl = (AdvancedProgressView)bindable;
            ctrl.ActualCount = (int)newValue;
        }

        #endregion

        #region ActualStep

        public static readonly BindableProperty ActualStepProperty = BindableProperty.Create(
            "ActualStep",
            typeof(int),
            typeof(AdvancedProgressView),
            default(int),
            BindingMode.TwoWay,
            propertyChanged: ActualStepPropertyChanged);

        public int ActualStep
        {
            get { return (int)GetValue(ActualStepProperty); }
            set { SetValue(ActualStepProperty, value); }
        }

        private static void ActualStepPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var ctrl = (AdvancedProgressView)bindable;
            ctrl.ActualStep = (int)newValue;
        }
        #endregion


        #region ActualColor

        public static readonly BindableProperty ActualColorProperty = BindableProperty.Create(
            "ActualColor",
            typeof(Color),
            typeof(AdvancedProgressView),
            Color.LightGray,
            BindingMode.TwoWay,
            propertyChanged: ActualColorPropertyChanged);

        public Color ActualColor
        {
            get { return (Color)GetValue(ActualColorProperty); }
            set { SetValue(ActualColorProperty, value); }
        }

        private static void ActualColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var ctrl = (AdvancedProgressView)bindable;
            ctrl.ActualColor = (Color)newValue;
        }
        #endregion

        /// <summary>
        /// Zero spacing lets each line run right up to its neighbouring dots.
        /// </summary>
        public AdvancedProgressView()
        {
            Orientation = StackOrientation.Horizontal;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            Spacing = 0;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            // A null name returns before the base class is notified and without redrawing.
            if (propertyName == null)
            {
                return;
            }

            base.OnPropertyChanged(propertyName);

            var props = new string[] { ActualCountProperty.PropertyName, ActualStepProperty.PropertyName, ActualColorProperty.PropertyName };

            if (props.Contains(propertyName))
            {
                RedrawProgressView();
            }
        }

        /// <summary>
        /// With ActualCount 3 and ActualStep 2 the children become a small dot in ActualColor, a
        /// coloured line, a large coloured dot, a grey line and a small grey dot. A count of 0
        /// leaves the row empty, and the first dot takes ActualColor even when the step is 0.
        /// </summary>
        private void RedrawProgressView()
        {
            Children.Clear();
            for (int i = 1; i <= ActualCount; i++)
            {
                if (i == 1)
                {
                    Children.Add(GetDot(ActualColor, ActualStep == i));
                }
                else
                {
                    if (i <= ActualStep)
                    {
                        Children.Add(GetLine(ActualColor));
                        Children.Add(GetDot(ActualColor, ActualStep == i));
                    }
                    else
                    {
                        Children.Add(GetLine(inactiveColor));
                        Children.Add(GetDot(inactiveColor, false));
                    }
                }
            }
        }

        /// <summary>
        /// The corner radius is half the side, so both the 16-unit active dot and the 10-unit idle
        /// dot render as circles.
        /// </summary>
        private BoxView GetDot(Color color, bool isActive)
        {
            return new BoxView()
            {
                BackgroundColor = color,
                CornerRadius = isActive ? 8 : 5,
                HeightRequest = isActive ? 16 : 10,
                WidthRequest = isActive ? 16 : 10,
                IsEnabled = false,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
        }

        /// <summary>
        /// A one-unit-high bar that expands to fill the horizontal space left between the dots.
        /// </summary>
        private BoxView GetLine(Color color)
        {
            return new BoxView()
            {
                BackgroundColor = color,
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
        }
    }
}
