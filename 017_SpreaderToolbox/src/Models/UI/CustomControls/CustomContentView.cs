using Xamarin.Forms;

namespace SpreaderToolbox.Models.UI.CustomControls
{
    /// <summary>
    /// Custom view for presenting the content with the inner width and heigth
    /// </summary>
    public class CustomContentView : ContentView
    {

        #region InnerWidth
        /// <summary>
        /// property for the inner width of the view to display content
        /// </summary>
        public int InnerWidth
        {
            // The value is only stored; this class does not apply it to layout itself.
            get { return (int)GetValue(InnerWidthProperty); }
            set { SetValue(InnerWidthProperty, value); }
        }
        /// <summary>
        /// The InnerWidth bindable property.
        /// </summary>
        public static readonly BindableProperty InnerWidthProperty = BindableProperty.Create(
            "InnerWidth",
            typeof(int),
            typeof(CustomContentView),
            default(int),
            BindingMode.TwoWay,
            propertyChanged: InnerWidthPropertyChanged);

        /// <summary>
        /// Change the inner width of the view
        /// </summary>
        /// <param name="bindable"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        private static void InnerWidthPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Writes back the value the property already holds; an equal value does not raise this
            // callback again.
            var ctrl = (CustomContentView)bindable;
            ctrl.InnerWidth = (int)newValue;
        }

        #endregion

        #region InnerHeigth
        /// <summary>
        /// property for the inner height of the view to display content
        /// </summary>
        public int InnerHeigth
        {
            get { return (int)GetValue(InnerHeigthProperty); }
            set { SetValue(InnerHeigthProperty, value); }
        }
        /// <summary>
        /// The InnerHeigth bindable property.
        /// </summary>
        public static readonly BindableProperty InnerHeigthProperty = BindableProperty.Create(
            "InnerHeigth",
            typeof(int),
            typeof(CustomContentView),
            default(int),
            BindingMode.TwoWay,
            propertyChanged: InnerHeigthPropertyChanged);

        /// <summary>
        /// Interal method for changin the inner height of the view.
        /// </summary>
        /// <param name="bindable"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        private static void InnerHeigthPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Same write-back as for InnerWidth. Both properties default to 0 and bind two-way
            // unless a binding says otherwise.
            var ctrl = (CustomContentView)bindable;
            ctrl.InnerHeigth = (int)newValue;
        }

        #endregion
    }
}
