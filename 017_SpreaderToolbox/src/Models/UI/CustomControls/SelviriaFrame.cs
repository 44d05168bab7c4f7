/*
 * Extends a Frame with two bindable flags, Invalid and Important, whose change callbacks recolor
 * the shared BorderColor. Because both write the same property, whichever flag changed last
 * decides the colour, and clearing either one resets the border to white even while the other is
 * still true.
 */
using Xamarin.Forms;

namespace SpreaderToolbox.Models.UI.CustomControls
{
    public class SelviriaFrame : Frame
    {
        #region Invalid
        /// <summary>
        /// Defaults to false; the change callback fires only when the value actually changes, so a
        /// frame that is never flagged keeps its original BorderColor.
        /// </summary>
        public static readonly BindableProperty InvalidProperty =
            BindableProperty.Create(nameof(Invalid), typeof(bool), typeof(SelviriaFrame), false, BindingMode.OneWay, null, PropertyChangedInvalid);

        public bool Invalid
        {
            get { return (bool)GetValue(InvalidProperty); }
            set { SetValue(InvalidProperty, value); }
        }

        private static void PropertyChangedInvalid(BindableObject bindable, object oldValue, object newValue)
        {
            var entryFrame = (SelviriaFrame)bindable;
            entryFrame.Invalid = (bool)newValue;

            if (entryFrame.Invalid)
            {
                entryFrame.BorderColor = Color.Red;
            }
            else
            {
                // White replaces any orange set by Important.
                entryFrame.BorderColor = Color.White;
            }
        }
        #endregion

        #region Important

        /// <summary>
        /// Same pattern as Invalid, sharing BorderColor with it.
        /// </summary>
        public static readonly BindableProperty ImportantProperty =
            BindableProperty.Create(nameof(Important), typeof(bool), typeof(SelviriaFrame), false, BindingMode.OneWay, null, PropertyChangedImportant);

        public bool Important
        {
            get { return (bool)GetValue(ImportantProperty); }
            set { SetValue(ImportantProperty, value); }
        }

        private static void PropertyChangedImportant(BindableObject bindable, object oldValue, object newValue)
        {
            var entryFrame = (SelviriaFrame)bindable;
            entryFrame.Important = (bool)newValue;

            if (entryFrame.Important)
            {
                entryFrame.BorderColor = Color.FromHex("#FE6A00");
            }
            else
            {
                // White replaces any red set by Invalid.
                entryFrame.BorderColor = Color.White;
            }
        }
        #endregion
    }
}
