/*
 * Lets the user type a machine number, downloads the matching machine profile and then goes home,
 * or shows a not-found alert when the download reports failure. The add command is enabled only
 * while no download runs and the text passes the machine-number check; text changes and changes to
 * IsInProgress both make the button re-query that. Progress comes from a service event that is
 * subscribed on navigation to the page and unsubscribed on removal from the view stack. Removal
 * also cancels the page-wide token, and going back during a download first asks for confirmation.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.ViewModels;
using Microsoft.Extensions.Logging;
using Prism.Navigation;
using SpreaderToolbox.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using ResxStrings = SpreaderToolbox.Resx.AppResources;

namespace SpreaderToolbox.ViewModels.MachineProfileFolder
{
    public class EnterMachineNumberPageViewModel : BaseViewModel
    {
        private readonly ILogger _logger;
        private readonly IDownloadMachineProfileService downloadMachineProfileService;
        /// <summary>
        /// One source serves the whole page and is never recreated, so once it is cancelled at
        /// removal its token stays cancelled.
        /// </summary>
        private readonly CancellationTokenSource pageCancellationTokenSource = new();
        private bool isInProgress;
        private double progress;

        public EnterMachineNumberPageViewModel(Prism.Services.IPageDialogService pageDialogService,
            SpreaderToolbox.Core.Interfaces.INavigationStackService navigationStackService,
            SpreaderToolbox.Core.Services.IReportService reportService, ILoggerFactory loggerFactory,
            IDownloadMachineProfileService downloadMachineProfileService)
            : base(pageDialogService, navigationStackService, reportService)
        {
            _logger = loggerFactory.CreateLogger(GetType());
            this.downloadMachineProfileService = downloadMachineProfileService;
            // Adding is possible once a valid machine number is entered.
            TextFieldItem = new TextFieldViewModel(description: ResxStrings.MachineNumber, keyboard: Keyboard.Numeric)
            {
                TextChangedCommand = new Command(() => AddButtonCommand.RaiseCanExecuteChanged())
            };
            // The command parameter is ignored; enablement depends only on page state.
            AddButtonCommand = new AsyncCommand(AddMachineProfile, _ => CanExecute());
        }

        #region UI-Properties
        
        public ITextFieldViewModel TextFieldItem { get; }
        
        public ICommand LeftImageCommand => new AsyncCommand(CheckForProgressAndNavigateBack);

        public ImageSource LeftImageSource => Icons.ARROW_LEFT.ToIconFont();

        public string PageTitle => ResxStrings.AddMachineProfilePageTitle;

        public string AddButtonText => ResxStrings.Add;

        public bool IsInProgress
        {
            get => isInProgress;
            set
            {
                // SetProperty returns true only on an actual change, so the button is re-queried
                // just when a download starts or ends.
                if (SetProperty(ref isInProgress, value))
                {
                    AddButtonCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public double Progress
        {
            get => progress;
            set => SetProperty(ref progress, value);
        }

        public IAsyncCommand AddButtonCommand { get; }

        /// <summary>
        /// The &amp;&amp; chain short-circuits, so IsValid only ever sees non-blank text; for
        /// example "  " is rejected before IsValid runs.
        /// </summary>
        private bool CanExecute() => !IsInProgress
                                     && !string.IsNullOrWhiteSpace(TextFieldItem.Text)
                                     && Synchronization.Entities.MachineNumber.IsValid(TextFieldItem.Text);

        private async Task AddMachineProfile()
        {
            try
            {
                IsInProgress = true;
                // Reset so a bar left at the previous attempt's final value does not show at the
                // start of a new download.
                Progress = 0.0;

                var machineNumber = new Synchronization.Entities.MachineNumber(TextFieldItem.Text);

                // A false result is treated as the number not being found; cancelling the page
                // token surfaces as OperationCanceledException, which the first catch swallows
                // without an alert.
                if (await downloadMachineProfileService.DownloadMachineProfile(machineNumber, pageCancellationTokenSource.Token))
                {
                    await NavigateHome().ConfigureAwait(false);
                }
                else
                {
                    await pageDialogService.DisplayAlertAsync(ResxStrings.EnterMachineNumberNotFoundTitle,
                        ResxStrings.EnterMachineNumberNotFoundDescription, ResxStrings.DisplayAlertOk);
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                // Other failures are only logged; the user sees no message and stays on the page.
                _logger.LogError(
                    $"Error : {DateTime.Now} || Error occured in {GetType().Name}, {System.Reflection.MethodBase.GetCurrentMethod().Name} || Error-Message: {ex.Message} || Stacktrace: {ex.StackTrace}");
            }
            finally
            {
                // Runs after success, cancellation or error alike, so the add button becomes
                // usable again.
                IsInProgress = false;
            }
        }

        #endregion

        #region normal and lazy initialization

        public override void OnRemovedFromViewStack()
        {
            base.OnRemovedFromViewStack();
            // Cancelling stops an in-flight download, and removing the handler stops progress
            // updates to a page that has left the stack.
            pageCancellationTokenSource.Cancel();
            downloadMachineProfileService.DownloadProgress -= OnDownloadProgressChanged;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Paired with the unsubscribe in OnRemovedFromViewStack.
            downloadMachineProfileService.DownloadProgress += OnDownloadProgressChanged;
        }

        private void OnDownloadProgressChanged(object sender, DownloadProgressEventArgs e) => Progress = e.Progress;

        #endregion

        #region user-interaction

        private async Task CheckForProgressAndNavigateBack()
        {
            // While a download runs, leaving needs confirmation; otherwise navigation is
            // immediate.
            if (IsInProgress)
            {
                //ask for confirmation
                await AskForCancelConfirmation().ConfigureAwait(false);
            }
            else
            {
                //just navigate back
                await NavigateBack().ConfigureAwait(false);
            }
        }

        private async Task AskForCancelConfirmation()
        {
            // Navigates back only when the positive button is chosen; the negative one leaves the
            // page open and the download running.
            if (await pageDialogService.DisplayAlertAsync(ResxStrings.EnterMachineNumberCancelTitle,
                ResxStrings.EnterMachineNumberCancelDescription,
                ResxStrings.EnterMachineNumberCancelPositive, ResxStrings.EnterMachineNumberCancelNegative))
            {
                await NavigateBack();
            }
        }

        #endregion
    }
}
