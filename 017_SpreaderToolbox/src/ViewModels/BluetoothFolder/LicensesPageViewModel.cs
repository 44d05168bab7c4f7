/*
 * View model for the licenses page. It fills Text with an embedded HTML resource each time the
 * page is navigated to, and sends the user back when the back-arrow command fires. The constructor
 * only wires the command, so nothing is read until OnNavigatedTo runs.
 */
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using LiteDB;
using MongoDB.Bson;
using Newtonsoft.Json;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Models;
using SpreaderToolbox.Models.Intern;
using SpreaderToolbox.Resx;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SpreaderToolbox.ViewModels.BluetoothFolder
{
    public class LicensesPageViewModel : BaseViewModel
    {
        #region ViewModelProperties

        public Command LeftImageCommand { get; set; }

        /// <summary>
        /// A new ImageSource is created from the embedded icon on every get.
        /// </summary>
        public ImageSource LeftImageSource => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_arrow_back.png");
        public string PageTitle => AppResources.Licenses;

        private string _text;
        public string Text { get => _text; set => SetProperty(ref _text, value); }

        #endregion

        public LicensesPageViewModel(INavigationService navigationService, IPageDialogService dialogService, INavigationStackService navigationStackService, ILogger logger)
            : base(navigationService, dialogService, navigationStackService)
        {
            LeftImageCommand = new Command(Cancel);
        }

        /// <summary>
        /// OnNavigatedTo is async void, so Prism does not wait for the read, and Text stays at its
        /// previous value, null on the first visit, until the read completes.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Reading the resource runs on a pool thread, so the page opens without waiting. Text
            // is assigned back on the calling thread once the file has been read.
            Text = await Task.Run(() => {
                // The resource name is fixed and does not depend on the app language, unlike the
                // legal texts, whose names include a localized resource value.
                using var reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("SpreaderToolbox.Resources.Texte.ausgabe.html"));
                return reader.ReadToEnd();
            });
        }

        /// <summary>
        /// Reached through LeftImageCommand, the command bound to the back-arrow image.
        /// </summary>
        private void Cancel()
        {
            NavigateBack();
        }
    }
}
