/*
 * Defines a popup page whose whole layout lives in its paired XAML, compiled at build time, and is
 * marked with the Development feature type; the code-behind has no logic of its own.
 */
using Rg.Plugins.Popup.Pages;
using SpreaderToolbox.Attributes;
using SpreaderToolbox.Core.Models.Features;
using System;
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SpreaderToolbox.Views.MachineProfileFolder
{
    [SuppressMessage("Usage", "CA2007: Do not directly await a Task", Justification = "Xamarin.forms pages does not have a synchronization context")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Feature(FeatureType.Development)]
    public partial class ProfileMenuPopupPage : PopupPage
    {
        public ProfileMenuPopupPage()
        {
            // Builds the elements declared in the XAML; without this call the popup would open
            // empty.
            InitializeComponent();
        }
    }
}
