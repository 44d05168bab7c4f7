/*
 * Full-size bottom sheet that shows one of the legal texts (terms, imprint, privacy or licenses)
 * as HTML. Navigation passes TEXT_TYPE, whose setter updates the title and reloads Source from the
 * HTML resource loader. It can also pass IS_INITIAL, which makes the back arrow return to app
 * start instead of going back. HandleLink sends mailto URLs to the email composer and http URLs to
 * the browser, and reports whether it took the link.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Commands;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.Services;
using Selviria.IoM.UIFramework.ViewModels.NavigationBar;
using Selviria.IoM.UIFramework.ViewModels.Overlays;
using CommunityToolkit.Mvvm.Input;
using Nito.AsyncEx;
using Prism.Navigation;
using Prism.Services;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Enum;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Services;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;

namespace SpreaderToolbox.ViewModels.SystemFolder
{
    public class LegalTextPageViewModel : BaseViewModel, IBottomSheetWithNavigationViewModel
    {
        private readonly IBasicNavigationService basicNavigationService;
        private readonly IBrowser browser;
        private readonly IEmail email;
        private readonly IHtmlResourceLoader htmlResourceLoader;
        /// <summary>
        /// Set only from the IS_INITIAL parameter, and stays false when that parameter is absent.
        /// </summary>
        private bool isInitial;
        private readonly IOverlayService dialogService;
        private LegalTextType textType;
        private HtmlWebViewSource source;

        public ImageSource LeftImageSource => Icons.ARROW_LEFT.ToIconFont(color: null);

        public string PageTitle
        {
            get
            {
                // Any type without a case yields an empty title.
                return TextType switch
                {
                    LegalTextType.TERMS => AppResources.LegalPageConditionOfUseText,
                    LegalTextType.IMPRESS => AppResources.Impressum,
                    LegalTextType.PRIVACY => AppResources.DataSecurity,
                    LegalTextType.LICENSES => AppResources.Settings_SoftwareLicenses,
                    _ => string.Empty
                };
            }
        }

        public LegalTextType TextType
        {
            get => textType;
            set
            {
                // SetProperty returns false when the value is unchanged, so assigning the same
                // type again neither raises PageTitle nor reloads the HTML.
                if (SetProperty(ref textType, value))
                {
                    RaisePropertyChanged(nameof(PageTitle));
                    LoadWebViewSource();
                }
            }
        }

        public HtmlWebViewSource Source
        {
            get => source;
            set => SetProperty(ref source, value);
        }

        /// <summary>
        /// The sheet closes by tapping outside, not by swiping down.
        /// </summary>
        public bool UseSwipeDownToClose => false;

        public OverlayService.OverlayType OverlayType => OverlayService.OverlayType.BOTTOM_SHEET;

        public bool UseClickOutsideToClose => true;

        public bool FullSize => true;

        public LegalTextPageViewModel(IPageDialogService pageDialogService, INavigationStackService navigationStackService, IBasicNavigationService basicNavigationService, IReportService reportService, IBrowser browser, IEmail email, IHtmlResourceLoader htmlResourceLoader, IOverlayService dialogService) : base(pageDialogService, navigationStackService, reportService)
        {
            this.basicNavigationService = basicNavigationService;
            this.browser = browser;
            this.email = email;
            this.htmlResourceLoader = htmlResourceLoader;
            this.dialogService = dialogService;
        }

        /// <inheritdoc />
        public INavigationBarViewModel NavigationBarViewModel { get; set; }

        /// <summary>
        /// The destination is chosen when the button is pressed, so an IS_INITIAL received after
        /// construction is honoured.
        /// </summary>
        public ICommand LeftImageCommand => new AsyncRelayCommand(async () =>
        {
            if (isInitial)
            {
                await basicNavigationService.OnNavigateToAppStart();
            }
            else
            {
                await NavigateBack();
            }
        });

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Each key is optional, and a missing key keeps the current value.
            if (parameters.ContainsKey("TEXT_TYPE"))
            {
                TextType = parameters.GetValue<LegalTextType>("TEXT_TYPE");
            }

            if (parameters.ContainsKey("IS_INITIAL"))
            {
                isInitial = parameters.GetValue<bool>("IS_INITIAL");
            }
        }

        private void LoadWebViewSource()
        {
            Source = htmlResourceLoader.Load(TextType);
        }

        public bool HandleLink(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return false;
            }

            // Contains matches mailto anywhere in the URL and in any case. It is checked before
            // http, so a URL containing both is treated as mail.
            if (url.Contains("mailto", StringComparison.OrdinalIgnoreCase))
            {
                // Removes every mailto: occurrence in any case, leaving the rest of the URL as the
                // recipient.
                var address = url.Replace("mailto:", string.Empty, StringComparison.OrdinalIgnoreCase);
                // Fire and forget: HandleLink returns true at once without waiting for the
                // composer.
                SendEmail(address).Ignore();
                return true;
            }

            // Also matches https, since the check is a substring test.
            if (url.Contains("http", StringComparison.OrdinalIgnoreCase))
            {
                // Not awaited, so the browser opens asynchronously while true is returned.
                browser.OpenAsync(url, new BrowserLaunchOptions { Flags = BrowserLaunchFlags.None });
                return true;
            }

            // False tells the caller the link was not handled here.
            return false;
        }

        public async Task SendEmail(string address)
        {
            try
            {
                // Subject and body are left empty, and only the recipient is filled in.
                var message = new EmailMessage
                {
                    Subject = string.Empty,
                    Body = string.Empty,
                    To = new() { address },
                };

                await email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException)
            {
                // Only FeatureNotSupportedException is caught, which covers devices without email
                // support. It is shown as an error dialog whose OK button closes it.
                await dialogService.ShowOverlay(new DefaultDialogViewModel(
                    AppResources.DisplayAlertError,
                    AppResources.DisplayAlertMailError,
                    primaryButtonText: AppResources.DisplayAlertOk,
                    primaryButtonCommand: new OverlayCommand(null, null, OverlayCloseType.CLOSE_AFTER),
                    useClickOutsideToClose: true));
            }
        }
    }
}
