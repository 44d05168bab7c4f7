/*
 * Builds one SecondaryRectButton for a data template and wires it to a ButtonItemViewModel used as
 * its binding context. LoadDataTemplate creates the button, gives it its own name scope and a
 * margin, then attaches six typed bindings, each reading one view-model property into a bindable
 * property declared on TalroTor. Each binding pairs a getter, an optional setter and a handler
 * list naming the property whose change notifications refresh the target. The method sets no
 * binding context itself, so the bound values come from whatever context the button later
 * receives.
 */
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Selviria.IoM.UIFramework
{
    public partial class ButtonTemplates : ResourceDictionary
    {
        /// <summary>
        /// Creates a new button on every call, so each templated item gets its own instance and its
        /// own set of bindings rather than sharing one.
        /// </summary>
        object LoadDataTemplate () {
            SecondaryRectButton secondaryRectButton1;
            BindingExtension bindingExtension1;
            // Attaching a fresh NameScope gives this button a scope of its own, separate from that
            // of the enclosing dictionary.
            NameScope.SetNameScope (secondaryRectButton1 = new SecondaryRectButton (), new NameScope ());
            // The two-value Thickness sets horizontal then vertical spacing, giving 16 on the left
            // and right and 8 on the top and bottom.
            secondaryRectButton1.SetValue (View.MarginProperty, new Thickness (16.0, 8.0));
            SecondaryRectButton bindable1 = secondaryRectButton1;
            // For a non-null source the getter returns (Text, true); for null it returns default,
            // whose false flag tells the binding no value was found. The handler (s => s, "Text")
            // watches the view model itself for changes to Text, and the setter writes back only
            // when the source is not null.
            bindingExtension1 = new BindingExtension {
                Path = "Text",
                TypedBinding = new TypedBinding<Selviria.IoM.UIFramework.ViewModels.Buttons.ButtonItemViewModel, string>(s => s != null ? (s.Text, true) : default, (b, v) => { if (b != null) b.Text = v; }, handlers: new Tuple<Func<Selviria.IoM.UIFramework.ViewModels.Buttons.ButtonItemViewModel, object>, string>[]{
                    new Tuple<Func<Selviria.IoM.UIFramework.ViewModels.Buttons.ButtonItemViewModel, object>, string> (s => s, "Text")
                })
            };
            // ProvideValue is called with a null service provider and yields the BindingBase that
            // SetBinding attaches to the button.
            bindable1.SetBinding(TalroTor.TextProperty, ((IMarkupExtension<BindingBase>)bindingExtension1).ProvideValue (null));
            BindingExtension bindingExtension2 = new BindingExtension {
                Path = "Icon",
                TypedBinding = new TypedBinding<Selviria.IoM.UIFramework.ViewModels.Buttons.ButtonItemViewModel, ImageSource>(s => s != null ? (s.Icon, true) : default, (b, v) => { if (b != null) b.Icon = v; }, handlers: new Tuple<Func<Selviria.IoM.UIFramework.ViewModels.Buttons.ButtonItemViewModel, object>, string>[]{
                    new Tuple<Func<Selviria.IoM.UIFramework.ViewModels.Buttons.ButtonItemViewModel, object>, string> (s => s, "Icon")
                })
            };
            bindable1.SetBinding(TalroTor.ImageSourceProperty, ((IMarkupExtension<BindingBase>)bindingExtension2).ProvideValue (null));
            // The binding is typed as Button.ButtonContentLayout, so the view model's value
            // reaches the button unchanged.
            BindingExtension bindingExtension3 = new BindingExtension {
                Path = "ContentLayout",
                TypedBinding = new TypedBinding<Selviria.IoM.UIFramework.ViewModels.Buttons.ButtonItemViewModel, Button.ButtonContentLayout>(s => s != null ? (s.ContentLayout, true) : default, (b, v) => { if (b != null) b.ContentLayout = v; }, handlers: new Tuple<Func<Selviria.IoM.UIFramework.ViewModels.Buttons.ButtonItemViewModel, object>, string>[]{
                    new Tuple<Func<Selviria.IoM.UIFramework.ViewModels.Buttons.ButtonItemViewModel, object>, string> (s => s, "ContentLayout")
                })
            };
            bindable1.SetBinding(TalroTor.ContentLayoutProperty, ((IMarkupExtension<BindingBase>)bindingExtension3).ProvideValue (null));
            BindingExtension bindingExtension4 = new BindingExtension {
                Path = "IsEnabled",
                TypedBinding = new TypedBinding<Selviria.IoM.UIFramework.ViewModels.Buttons.ButtonItemViewModel, bool>(s => s != null ? (s.IsEnabled, true) : default, (b, v) => { if (b != null) b.IsEnabled = v; }, handlers: new Tuple<Func<Selviria.IoM.UIFramework.ViewModels.Buttons.ButtonItemViewModel, object>, string>[]{
                    new Tuple<Func<Selviria.IoM.UIFramework.ViewModels.Buttons.ButtonItemViewModel, object>, string> (s => s, "IsEnabled")
                })
            };
            bindable1.SetBinding(TalroTor.IsEnabledProperty, ((IMarkupExtension<BindingBase>)bindingExtension4).ProvideValue (null));
            BindingExtension bindingExtension5 = new BindingExtension {
                Path = "IsLoading",
                TypedBinding = new TypedBinding<Selviria.IoM.UIFramework.ViewModels.Buttons.ButtonItemViewModel, bool>(s => s != null ? (s.IsLoading, true) : default, (b, v) => { if (b != null) b.IsLoading = v; }, handlers: new Tuple<Func<Selviria.IoM.UIFramework.ViewModels.Buttons.ButtonItemViewModel, object>, string>[]{
                    new Tuple<Func<Selviria.IoM.UIFramework.ViewModels.Buttons.ButtonItemViewModel, object>, string> (s => s, "IsLoading")
                })
            };
            // IsLoading follows the same pattern as IsEnabled, with a two-way-capable setter
            // guarded against a null source.
            bindable1.SetBinding(TalroTor.IsLoadingProperty, ((IMarkupExtension<BindingBase>)bindingExtension5).ProvideValue (null));
            // Unlike the other five bindings, this one passes null as the setter, so the command
            // flows only from the view model to the button and is never written back.
            BindingExtension bindingExtension6 = new BindingExtension {
                Path = "OnClickedCommand",
                TypedBinding = new TypedBinding<Selviria.IoM.UIFramework.ViewModels.Buttons.ButtonItemViewModel, System.Windows.Input.ICommand>(s => s != null ? (s.OnClickedCommand, true) : default, null, handlers: new Tuple<Func<Selviria.IoM.UIFramework.ViewModels.Buttons.ButtonItemViewModel, object>, string>[]{
                    new Tuple<Func<Selviria.IoM.UIFramework.ViewModels.Buttons.ButtonItemViewModel, object>, string> (s => s, "OnClickedCommand")
                })
            };
            bindable1.SetBinding(TalroTor.CommandProperty, ((IMarkupExtension<BindingBase>)bindingExtension6).ProvideValue (null));
            // The button is returned as object, so callers must cast it to reach
            // SecondaryRectButton members.
            return secondaryRectButton1;
        }
    }
}
