/*
 * Shows legal text in a web view that only accepts a LegalTextPageViewModel as binding context.
 * Each navigation is handed to that view model's HandleLink, whose result decides whether the web
 * view cancels it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Selviria.IoM.UIFramework.Attached;
using Selviria.IoM.UIFramework.Attributes;
using SpreaderToolbox.ViewModels.SystemFolder;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.SystemFolder;

[XamlCompilation(XamlCompilationOptions.Compile)]
[ViewProvider(typeof(LegalTextPageViewModel))]
public partial class LegalTextView : WebView
{
    public LegalTextView()
    {
        InitializeComponent();
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        // Null is allowed, so clearing the binding does not throw, but any other type fails at
        // once.
        if (BindingContext is not null and not LegalTextPageViewModel)
        {
            throw new ArgumentException($"{nameof(LegalTextView)}: {nameof(BindingContext)} should be type of {typeof(LegalTextPageViewModel)} but is {BindingContext.GetType()}.");
        }
    }

    private void WebView_OnNavigating(object sender, WebNavigatingEventArgs e)
    {
        if (BindingContext is LegalTextPageViewModel legalTexts)
        {
            // True cancels the navigation inside the web view. Without a matching context,
            // navigation proceeds unchanged.
            e.Cancel = legalTexts.HandleLink(e.Url);
        }
    }
}
