/*
 * Code-behind for the page. It gives the page a new SearchPageViewModel as its binding context
 * before the XAML markup is loaded. It also sends the hardware back button to BackToButtonCommand
 * in place of the default back navigation.
 */
using System;
using System.Dynamic;
using Xamarin.Forms;
using Essential.Interfaces;
using Prism.Navigation;
using System.Diagnostics.CodeAnalysis;
using SpreaderToolbox.Attributes;
using SpreaderToolbox.Core.Models;
using SpreaderToolbox.Core.Models.Features;
using SpreaderToolbox.ProductDatabase.Services.Interfaces;
using SpreaderToolbox.ProductDatabase.DbModels;
using SpreaderToolbox.ProductDatabase.Dtos;
using SpreaderToolbox.Localization;
using SpreaderToolbox.Core.Helpers;
using SpreaderToolbox.Core.Resources;
using SpreaderToolbox.Production.Language;
using SpreaderToolbox.Core.Models.Config;
using SpreaderToolbox.ViewModels;
using SpreaderToolbox.Behaviors;
using SpreaderToolbox.Essentials;
using SpreaderToolbox.Services.Interfaces;
using SpreaderToolbox.ViewModels.MaterialFolder;
using IProductSearch = SpreaderToolbox.ProductDatabase.Services.Interfaces.IProductSearch;
using SpreaderToolbox.Synchronization.Entities;
using SpreaderToolbox.Models;

namespace SpreaderToolbox.Views.MaterialFolder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Feature(FeatureType.Material17Search)]
    public partial class SearchPage : BaseContentPage
    {

        public SearchPage()
        {

            // The binding context is set before InitializeComponent, so bindings in the markup
            // already have the view model to bind to when their elements are created.
            this.BindingContext = new SearchPageViewModel();
            InitializeComponent();

        }
        protected override bool OnBackButtonPressed()
        {
            // The command runs with a null parameter.
            BackToButtonCommand.Execute(null);

            // Returning true marks the press as handled, so Xamarin.Forms does not pop the page
            // itself. Any navigation away is left to the command.
            return true;
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            var ind = ((Button)sender).ClassId;
        }
    }
}
