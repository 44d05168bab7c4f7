/*
 * Builds a list cell showing one greeting label in a stack layout, loading its XAML at runtime
 * when a resource loader or file provider supplies it, otherwise building the views in code.
 */
using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace SpreaderToolbox.Views.MaterialFolder;

[XamlCompilation(XamlCompilationOptions.Compile)]
public class SmalMaterialCell : ViewCell
{
    public SmalMaterialCell()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        if (ResourceLoader.IsEnabled &&
            ResourceLoader.CanProvideContentFor(new ResourceLoader.ResourceLoadingQuery
            {
                AssemblyName =
                    IntrospectionExtensions.GetTypeInfo(typeof(SmalMaterialCell)).Assembly.GetName(),
                ResourcePath = "Views/MaterialFolder/SmalMaterialCell.xaml",
                Instance = this
            }))
        {
            __InitComponentRuntime();
            return;
        }

        if (XamlLoader.XamlFileProvider != null &&
            XamlLoader.XamlFileProvider(GetType()) != null)
        {
            __InitComponentRuntime();
            return;
        }

        global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(this,
            new Uri("Views/MaterialFolder/SmalMaterialCell.xaml" + ";assembly=" + "SpreaderToolbox",
                UriKind.RelativeOrAbsolute), 2, 2);
        var __rootnamescope = Xamarin.Forms.Internals.NameScope.GetNameScope(this) ??
                              new Xamarin.Forms.Internals.NameScope();
        Xamarin.Forms.Internals.NameScope.SetNameScope(this, __rootnamescope);
        {
            var label0 = new Label();
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(label0,
                new Uri("Views/MaterialFolder/SmalMaterialCell.xaml" + ";assembly=" + "SpreaderToolbox",
                    UriKind.RelativeOrAbsolute), 10, 12);
            var stackLayout1 = new StackLayout();
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(stackLayout1,
                new Uri("Views/MaterialFolder/SmalMaterialCell.xaml" + ";assembly=" + "SpreaderToolbox",
                    UriKind.RelativeOrAbsolute), 9, 8);
            {
                label0.SetValue(Label.TextProperty, "Hello Xamarin.Forms!");

                stackLayout1.Children.Add(label0);
            }

            View = stackLayout1;
        }
    }

    private void __InitComponentRuntime()
    {
        this.LoadFromXaml(typeof(SmalMaterialCell));
    }
}
