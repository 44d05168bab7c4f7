using System;
using System.Linq;
using Selviria.IoM.UIFramework.Internals;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.Attached
{
    /// <summary>
    /// Attached properties that set one side of a view's margin at a time, leaving the other three
    /// sides as they are.
    /// </summary>
    public static class Margin
    {


        /// <summary>
        /// View's margin property is the target on every element, so all four sides read and
        /// write through this one bindable property.
        /// </summary>
        static BindableProperty Property => View.MarginProperty;

        /// <summary>Bindable property for <see cref="GetLeft"/>.</summary>
        public static readonly BindableProperty LeftProperty = NewAttachedProperty(Side.Left, LeftPropertyChanged);
        /// <summary>Bindable property for <see cref="GetTop"/>.</summary>
        public static readonly BindableProperty TopProperty = NewAttachedProperty(Side.Top, TopPropertyChanged);
        /// <summary>Bindable property for <see cref="GetRight"/>.</summary>
        public static readonly BindableProperty RightProperty = NewAttachedProperty(Side.Right, RightPropertyChanged);
        /// <summary>Bindable property for <see cref="GetBottom"/>.</summary>
        public static readonly BindableProperty BottomProperty = NewAttachedProperty(Side.Bottom, BottomPropertyChanged);

        /// <summary>
        /// The property name comes from the side's enum name, for example "Left", with a default of
        /// 0.0 as a double; a non-double value would fail the casts in the change handlers.
        /// </summary>
        static BindableProperty NewAttachedProperty(Side side, BindableProperty.BindingPropertyChangedDelegate propertyChanged) =>
            BindableProperty.CreateAttached(side.ToString(), typeof(double), typeof(Margin), 0.0, propertyChanged: propertyChanged);

        /// <summary>
        /// Forwards the new attached value to the element's padding, so binding Padding.Left in
        /// XAML changes only the left side.
        /// </summary>
        static void LeftPropertyChanged(BindableObject bindable, object oldValue, object newValue) =>
            SetLeft(bindable, (double)newValue);

        /// <summary>
        /// Forwards the new attached value to the top side of the element's padding.
        /// </summary>
        static void TopPropertyChanged(BindableObject bindable, object oldValue, object newValue) =>
            SetTop(bindable, (double)newValue);

        /// <summary>
        /// Forwards the new attached value to the right side of the element's padding.
        /// </summary>
        static void RightPropertyChanged(BindableObject bindable, object oldValue, object newValue) =>
            SetRight(bindable, (double)newValue);

        /// <summary>
        /// Forwards the new attached value to the bottom side of the element's padding.
        /// </summary>
        static void BottomPropertyChanged(BindableObject bindable, object oldValue, object newValue) =>
            SetBottom(bindable, (double)newValue);

        #region Left
        /// <summary>Gets the left padding on <paramref name="element"/>.</summary>
        /// <param name="element">The object to get the property value from. May not be <see langword="null"/>.</param>
        /// <returns>The left padding without units.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="element"/> is <see langword="null"/>.</exception>
        public static double GetLeft(BindableObject element) =>
            ViewThicknessProperty<View>.Get(element, Property, Side.Left);

        /// <summary>Sets the left padding on <paramref name="element"/> to <paramref name="value"/>.</summary>
        /// <param name="element">The object to set the property value for. May not be <see langword="null"/>.</param>
        /// <param name="value">The left padding value without units.</param>
        /// <exception cref="ArgumentNullException"><paramref name="element"/> is <see langword="null"/>.</exception>
        public static void SetLeft(BindableObject element, double value) =>
            ViewThicknessProperty<View>.Set(element, Property, Side.Left, value);
        #endregion

        #region Top
        /// <summary>Gets the top padding on <paramref name="element"/>.</summary>
        /// <param name="element">The object to get the property value from. May not be <see langword="null"/>.</param>
        /// <returns>The top padding without units.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="element"/> is <see langword="null"/>.</exception>
        public static double GetTop(BindableObject element) =>
            ViewThicknessProperty<View>.Get(element, Property, Side.Top);

        /// <summary>Sets the top padding on <paramref name="element"/> to <paramref name="value"/>.</summary>
        /// <param name="element">The object to set the property value for. May not be <see langword="null"/>.</param>
        /// <param name="value">The top padding value without units.</param>
        /// <exception cref="ArgumentNullException"><paramref name="element"/> is <see langword="null"/>.</exception>
        public static void SetTop(BindableObject element, double value) =>
            ViewThicknessProperty<View>.Set(element, Property, Side.Top, value);
        #endregion

        #region Right
        /// <summary>Gets the right padding on <paramref name="element"/>.</summary>
        /// <param name="element">The object to get the property value from. May not be <see langword="null"/>.</param>
        /// <returns>The right padding without units.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="element"/> is <see langword="null"/>.</exception>
        public static double GetRight(BindableObject element) =>
            ViewThicknessProperty<View>.Get(element, Property, Side.Right);

        /// <summary>Sets the right padding on <paramref name="element"/> to <paramref name="value"/>.</summary>
        /// <param name="element">The object to set the property value for. May not be <see langword="null"/>.</param>
        /// <param name="value">The right padding value without units.</param>
        /// <exception cref="ArgumentNullException"><paramref name="element"/> is <see langword="null"/>.</exception>
        public static void SetRight(BindableObject element, double value) =>
            ViewThicknessProperty<View>.Set(element, Property, Side.Right, value);
        #endregion

        #region Bottom
        /// <summary>Gets the bottom padding on <paramref name="element"/>.</summary>
        /// <param name="element">The object to get the property value from. May not be <see langword="null"/>.</param>
        /// <returns>The bottom padding without units.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="element"/> is <see langword="null"/>.</exception>
        public static double GetBottom(BindableObject element) =>
            ViewThicknessProperty<View>.Get(element, Property, Side.Bottom);

        /// <summary>Sets the bottom padding on <paramref name="element"/> to <paramref name="value"/>.</summary>
        /// <param name="element">The object to set the property value for. May not be <see langword="null"/>.</param>
        /// <param name="value">The bottom padding value without units.</param>
        /// <exception cref="ArgumentNullException"><paramref name="element"/> is <see langword="null"/>.</exception>
        public static void SetBottom(BindableObject element, double value) =>
            ViewThicknessProperty<View>.Set(element, Property, Side.Bottom, value);
        #endregion
    }
}
