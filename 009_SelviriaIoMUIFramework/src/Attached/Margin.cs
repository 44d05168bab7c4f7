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
        /// <summary>View's margin property is the target on every element.</summary>
        static BindableProperty Property => View.MarginProperty;

        /// <summary>
        /// All four attached properties target one side of the same View.MarginProperty, so Left
        /// and Top set on one view combine into one margin.
        /// </summary>
        public static readonly BindableProperty LeftProperty = ViewThicknessProperty<View>.Attach(typeof(Margin), Property, Side.Left);
        public static readonly BindableProperty TopProperty = ViewThicknessProperty<View>.Attach(typeof(Margin), Property, Side.Top);
        public static readonly BindableProperty RightProperty = ViewThicknessProperty<View>.Attach(typeof(Margin), Property, Side.Right);
        public static readonly BindableProperty BottomProperty = ViewThicknessProperty<View>.Attach(typeof(Margin), Property, Side.Bottom);

        /// <summary>
        /// Each GetX/SetX pair matches its XProperty field by name, which is how XAML finds an
        /// attached property. Rename them together.
        /// </summary>
        public static double GetLeft(BindableObject element) => ViewThicknessProperty<View>.Get(element, Property, Side.Left);
        public static void SetLeft(BindableObject element, double value) => ViewThicknessProperty<View>.Set(element, Property, Side.Left, value);
        public static double GetTop(BindableObject element) => ViewThicknessProperty<View>.Get(element, Property, Side.Top);
        public static void SetTop(BindableObject element, double value) => ViewThicknessProperty<View>.Set(element, Property, Side.Top, value);
        public static double GetRight(BindableObject element) => ViewThicknessProperty<View>.Get(element, Property, Side.Right);
        public static void SetRight(BindableObject element, double value) => ViewThicknessProperty<View>.Set(element, Property, Side.Right, value);
        public static double GetBottom(BindableObject element) => ViewThicknessProperty<View>.Get(element, Property, Side.Bottom);
        public static void SetBottom(BindableObject element, double value) => ViewThicknessProperty<View>.Set(element, Property, Side.Bottom, value);
    }
}
