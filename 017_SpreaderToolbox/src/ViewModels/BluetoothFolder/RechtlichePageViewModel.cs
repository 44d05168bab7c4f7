/*
 * View model for the legal texts page. It reads up to three embedded text resources: terms of use,
 * privacy and imprint. Each resource name ends with a value from AppResources, so the file that is
 * loaded can change with the app's resource culture. The optional "text_type" navigation parameter
 * limits which texts are read. Each text is stored in its own notifying property.
 */
using System.IO;
using System.Reflection;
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
using Xamarin.Forms;

namespace SpreaderToolbox.ViewModels.BluetoothFolder
{
    public class RechtlichePageViewModel : BaseViewModel
    {

        #region ViewModelProperties

        public Command LeftImageCommand { get; set; }

        public ImageSource LeftImageSource => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_arrow_back.png");

        private string _datenschutzText;
        public string datenschutzText { get => _datenschutzText; set => SetProperty(ref _datenschutzText, value); }

        private string _impressumText;
        public string impressumText { get => _impressumText; set => SetProperty(ref _impressumText, value); }

        private string _nutzungText;
        public string nutzungText { get => _nutzungText; set => SetProperty(ref _nutzungText, value); }

        #endregion

        public RechtlichePageViewModel(INavigationService navigationService, IPageDialogService dialogService, 
                                       INavigationStackService navigationStackService, ILogger logger)
            : base(navigationService, dialogService, navigationStackService)
        {
            LeftImageCommand = new Command(Cancel);
        }

        /// <summary>
        /// The reads run synchronously on the calling thread during navigation, one after another.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Without "text_type", all three texts load. With text_type 0, only the privacy text
            // loads, and with 1, only the terms load. Any other value, for example 2, clears
            // readAll and sets neither flag, so nothing is read.
            bool readAll = true;
            bool readGTC = false;
            bool readPrivacy = false;
            if (parameters.ContainsKey("text_type"))
            {
                var textType = parameters.GetValue<int>("text_type");
                readPrivacy = textType == 0;
                readGTC = textType == 1;
                readAll = false;
            }


                // One assembly lookup serves all three resource reads.
                var assemblyT = Assembly.GetExecutingAssembly();
            if (readGTC || readAll)
            {
                using Stream gtcStream = assemblyT.GetManifestResourceStream("SpreaderToolbox.Resources.Texte.Nutzungsbedingungen." + AppResources.DisclaimerText);

                // GetManifestResourceStream returns null when no resource has that name. The check
                // skips such a name, so nutzungText keeps its previous value, which is null on the
                // first visit.
                if (gtcStream != null)
                {
                    using var readerGtc = new StreamReader(gtcStream);
                    nutzungText = readerGtc.ReadToEnd();
                }
            }

            // The privacy text is read for text_type 0 or in full mode.
            if (readPrivacy || readAll)
            {
                using Stream datenschStream = assemblyT.GetManifestResourceStream("SpreaderToolbox.Resources.Texte.Datenschutz." + AppResources.DatenschutzText);

                // As with the terms, a missing privacy resource leaves datenschutzText unchanged
                // instead of failing.
                if (datenschStream != null)
                {
                    using var readerDatensch = new StreamReader(datenschStream);
                    datenschutzText = readerDatensch.ReadToEnd();
                }
            }

            // The imprint is read only in full mode; no text_type value selects it alone.
            if (readAll)
            {
                using Stream impressumStream = assemblyT.GetManifestResourceStream("SpreaderToolbox.Resources.Texte.Impressum." + AppResources.ImpressumText + "");

                if (impressumStream != null)
                {
                    using var readerImpressum = new StreamReader(impressumStream);
                    impressumText = readerImpressum.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Bound through LeftImageCommand; it navigates back without saving any state.
        /// </summary>
        private void Cancel()
        {
            NavigateBack();
        }
    }
}
