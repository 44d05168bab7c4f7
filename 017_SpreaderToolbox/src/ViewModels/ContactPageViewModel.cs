/*
 * Backs a feedback page. The user's text is wrapped in a mail with app and device details and
 * handed to the platform mail composer through IEmail, after which the app navigates to
 * TrichterPage. If composing throws, an alert is shown and the page stays open. The back arrow
 * calls NavigateBack directly.
 */
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Extensions;
using CommunityToolkit.Mvvm.Input;
using Prism.Services;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using SpreaderToolbox;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Resx;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.Core.Services;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;

namespace SpreaderToolbox.ViewModels
{
    public class ContactPageViewModel : BaseViewModel
    {
        readonly IScreen screen;
        /// <summary>
        /// Xamarin.Essentials email abstraction, injected so ComposeAsync can be replaced.
        /// </summary>
        private readonly IEmail _email;

        public ICommand sendCommand { get; }
        public ICommand LeftImageCommand { get; set; }

        /// <summary>
        /// Plain auto-properties: assigning them from code raises no change notification for bound
        /// views.
        /// </summary>
        public string? feedbackText { get; set; }
        public string? PageTitle { get; set; }

        public ImageSource LeftImageSource => Icons.ARROW_LEFT.ToIconFont();
        public ContactPageViewModel(
            IPageDialogService pageDialogService,
            INavigationStackService navigationStackService,
            IScreen screen,
            IReportService reportService,
            IEmail email
        ) : base(pageDialogService, navigationStackService, reportService)
        {
            sendCommand = new AsyncRelayCommand(SendFeedback);
            LeftImageCommand = new AsyncRelayCommand(NavigateBack);
            PageTitle = AppResources.FeedbackLabel;

            this.screen = screen;
            _email = email;
        }

        private async Task SendFeedback()
        {
            try
            {
                // Body order: salutation, introduction, the feedback text, a separator line, then
                // the app version, manufacturer, model, device name, idiom, and platform with OS
                // version.
                string content = AppResources.MailSalutation + ",\n"
                + AppResources.MailIntroduction + ":\n\n"
                + feedbackText + "\n\n"
                + "----------------------------------------------------------------\n\n"
                + "AppVersion: " + screen.Version + "my device:\n"
                + DeviceInfo.Manufacturer + "\n"
                + DeviceInfo.Model + "\n"
                + DeviceInfo.Name + "\n"
                + $"is tablet: {DeviceInfo.Idiom}\n"
                + $"{DeviceInfo.Platform} {DeviceInfo.Version.ToString()} {DeviceInfo.VersionString}";

                var message = new EmailMessage
                {
                    Subject = "SpreaderToolbox Feedback",
                    Body = content,
                    To = new List<string> { AppResources.FeedbackMailTo }
                };

                await _email.ComposeAsync(message);
                // existing is true, so BaseViewModel.NavigateTo calls GoToSpecificPage on success
                // rather than StorePageToStack.
                await NavigateTo("TrichterPage", null, true);
            }
            catch (FeatureNotSupportedException)
            {
                // Email is not supported on this device or other issue with email app
                await pageDialogService.DisplayAlertAsync(
                    AppResources.FeedbackNoEmailHint,
                    AppResources.FeedbackNoEmailText,
                    AppResources.FeedbackNoEmailButton
                );
                return;
            }
            catch (System.Exception)
            {
                // Any other failure shows the same alert as a missing mail feature, and neither
                // case navigates.
                await pageDialogService.DisplayAlertAsync(
                    AppResources.FeedbackNoEmailHint,
                    AppResources.FeedbackNoEmailText,
                    AppResources.FeedbackNoEmailButton
                );
                return;
            }
        }
    }
}
