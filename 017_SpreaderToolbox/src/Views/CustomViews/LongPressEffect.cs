using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace SpreaderToolbox.Models.UI.Effects
{
    /// <summary>
    /// Tells a click (ClickCommand) from a long press (Command) on a view; the platform effect
    /// reads both. A click is a tap, so ClickCommand is also handed to a tap recognizer of the view.
    /// </summary>
    public class LongPressEffect : RoutingEffect
    {
        /// <summary>
        /// This name must match the one the platform effect is exported under, or the effect is not
        /// resolved.
        /// </summary>
        public LongPressEffect() : base("SpreaderToolbox.LongPressEffect")
        {
        }

        public static readonly BindableProperty ClickCommandProperty =
            BindableProperty.CreateAttached("ClickCommand", typeof(ICommand), typeof(LongPressEffect), null, propertyChanged: OnClickCommandChanged);

        public static readonly BindableProperty CommandProperty =
            BindableProperty.CreateAttached("Command", typeof(ICommand), typeof(LongPressEffect), null);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.CreateAttached("CommandParameter", typeof(object), typeof(LongPressEffect), null);

        public static ICommand GetClickCommand(BindableObject view) => (ICommand)view.GetValue(ClickCommandProperty);
        public static void SetClickCommand(BindableObject view, ICommand value) => view.SetValue(ClickCommandProperty, value);
        public static ICommand GetCommand(BindableObject view) => (ICommand)view.GetValue(CommandProperty);
        public static void SetCommand(BindableObject view, ICommand value) => view.SetValue(CommandProperty, value);
        public static object GetCommandParameter(BindableObject view) => view.GetValue(CommandParameterProperty);
        public static void SetCommandParameter(BindableObject view, object value) => view.SetValue(CommandParameterProperty, value);

        private static void OnClickCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is View view))
                return;
            // ClassId marks the recognizer this effect added. A new ClickCommand reuses it instead
            // of adding a second one, and other tap recognizers are left untouched.
            var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault(t => t.ClassId == nameof(LongPressEffect));
            if (tap == null)
            {
                tap = new TapGestureRecognizer { ClassId = nameof(LongPressEffect) };
                // "." passes the view's BindingContext to the click, not the attached
                // CommandParameter.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                view.GestureRecognizers.Add(tap);
            }
            // A null command leaves the recognizer in place, doing nothing on tap.
            tap.Command = (ICommand)newValue;
        }
    }
}
