/*
 * Shows an anomaly alert dialog when the overall anomaly service's current alarm changes, and
 * closes it when the alarm clears. Post reads CurrentAlarm and hands it to TriggerDisplayAlarm,
 * which records the alarm and swaps the cancellation source under _lock. DisplayAlertForAlarm
 * picks the texts, DisplayAlertOrConfirmAsync maps the dialog outcome to an InteractionResult, and
 * OnDisplayConfirmed runs as a thread-pool continuation. An acknowledged dialog resets the
 * remembered alarm, raises Received with the alarm message and, if the user chose the check
 * button, navigates to the optimization page.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Core.Logging;
using Prism.Ioc;
using Prism.Navigation;
using SpreaderToolbox.ArgusXTOnline.Alarm.Models;
using SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Models;
using SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Services;
using SpreaderToolbox.ArgusXTOnline.Communication.Models;
using SpreaderToolbox.ArgusXTOnline.Dataflow;
using SpreaderToolbox.Resx;
using Xamarin.Essentials.Interfaces;

namespace SpreaderToolbox.ArgusXTOnline.Alarm.Services;

public class AlarmDisplayService : IAlarmDisplayService
{
    #region Enums

    /// <summary>
    /// Outcome of one dialog: CONFIRMED for the confirm button, PERFORMING_CALIBRATION for the
    /// accept button of a two-button dialog, and CANCELLED when the token closed it.
    /// </summary>
    enum InteractionResult
    {
        CONFIRMED,
        PERFORMING_CALIBRATION,
        CANCELLED
    }

    #endregion

    #region Fields

    private readonly IOverallAnomalyService _anomalyService;

    private readonly IDialogFactory _dialogService;
    private readonly IMainThread _mainThread;
    private readonly IContainerProvider _containerProvider;

    private readonly TaggedLogger _logger;

    /// <summary>
    /// Cancels the dialog now shown; null when none is open or the last one was acknowledged. Read
    /// and replaced only under _lock.
    /// </summary>
    private CancellationTokenSource _currentDisplayCancellation;
    private readonly object _lock = new();

    /// <summary>
    /// Last alarm handled, compared with == against each new post so that the same alarm does not
    /// open a second dialog.
    /// </summary>
    private AnomalyAlarm _currentAlarm = AnomalyAlarm.None(AnomalyValue.NONE);

    #endregion

    #region Constructor

    public AlarmDisplayService(
        IOverallAnomalyService anomalyService,
        IDialogFactory dialogService,
        IMainThread mainThread,
        IContainerProvider containerProvider,
        IIoMLogger logger)
    {
        _anomalyService = anomalyService;
        _dialogService = dialogService;
        _mainThread = mainThread;
        _containerProvider = containerProvider;
        _logger = logger.WithTag(
            ArgusXTOnlineFeature.LOGTAG);
    }

    #endregion

    #region Events

    public event EventHandler<AcknowledgeAlarmEventArgs> Received;

    #endregion

    #region Properties

    /// <summary>
    /// Resolved from the container by the name PageNavigationService on every access.
    /// </summary>
    private INavigationService NavigationService =>
        _containerProvider.Resolve<INavigationService>("PageNavigationService");

    #endregion

    #region Methods

    /// <summary>
    /// The input is not used; the alarm is read from the anomaly service at the moment of the call.
    /// </summary>
    public void Post(AnomalyEventArgs input)
    {
        TriggerDisplayAlarm(_anomalyService.CurrentAlarm);
    }

    public void AcknowledgeAlarmMask(AlarmMessageValue alarm)
    {
        Received?.Invoke(this, new(alarm));
    }

    private void TriggerDisplayAlarm(AnomalyAlarm alarm)
    {
        lock (_lock)
        {
            if (_currentAlarm == alarm)
            {
                return;
            }

            _currentAlarm = alarm;

            // A cleared alarm closes a dialog that has not been acknowledged yet. If the dialog
            // ends with OperationCanceledException, its result is CANCELLED and OnDisplayConfirmed
            // leaves the state unchanged.
            if (alarm.Message == AlarmMessageValue.NONE)
            {
                if (_currentDisplayCancellation != null)
                {
                    //if there is an old alarm which has not been confirmed
                    _logger.Information(
                        $"Hiding an old alert dialog");

                    _currentDisplayCancellation.Cancel();
                    _currentDisplayCancellation = null;
                }

                return;
            }

            // Created under the lock so a later post that clears the alarm cancels exactly this
            // dialog.
            // A dialog still open for a previous alarm is closed before the new one is shown.
            _currentDisplayCancellation?.Cancel();
            _currentDisplayCancellation = new();
            // CancellationToken.None lets the continuation run even after the dialog's own token
            // was cancelled. TaskScheduler.Default queues it to the thread pool.
            DisplayAlertForAlarm(alarm, _currentDisplayCancellation.Token)
                .ContinueWith(t => OnDisplayConfirmed(t, alarm),
                    CancellationToken.None, TaskContinuationOptions.RunContinuationsAsynchronously,
                    TaskScheduler.Default);
        }
    }

    /// <summary>
    /// Because this method is not async, the exceptions for NONE and for unknown messages reach
    /// TriggerDisplayAlarm directly, inside its lock, instead of ending up in the returned task.
    /// </summary>
    private Task<InteractionResult> DisplayAlertForAlarm(
        AnomalyAlarm alarm,
        CancellationToken cancellationToken)
    {
        string title = AppResources.ArgusXTonlineAnomalyDetected;
        string message = null;
        string accept = null;
        string confirm = null;

        switch (alarm.Message)
        {
            case AlarmMessageValue.ANOMALY_IN_SPREADPATTERN:
                message = AppResources.ArgusXTonlineAnomalyInSpreadPattern;
                confirm = AppResources.ArgusXTonlineAnomalyConfirm;

                // Only this recommendation adds a second button. Leaving accept null makes
                // DisplayAlertOrConfirmAsync show a one-button alert.
                if (alarm.RecommendSpreadQualityTest)
                {
                    accept = AppResources.ArgusXTonlineCheckSpreadSettings;
                }

                break;
            case AlarmMessageValue.NONE:
                throw new InvalidOperationException("Tried to display an alert for no alarm");
            default:
                throw new NotImplementedException(
                    $"Unknown alarm {alarm.Message} to display");
        }

        _logger.Information(
            $"Displaying alert dialog for alarm {alarm.Message}");

        return DisplayAlertOrConfirmAsync(message, title, accept, confirm, cancellationToken);
    }

    /// <summary>
    /// With no accept text, a plain alert whose single button shows the confirm text counts as
    /// CONFIRMED. Otherwise a true result (accept) becomes PERFORMING_CALIBRATION and the confirm
    /// text acts as the reject button. An OperationCanceledException becomes CANCELLED instead of a
    /// faulted task.
    /// </summary>
    private async Task<InteractionResult> DisplayAlertOrConfirmAsync(
        string message,
        string title,
        string accept,
        string confirm,
        CancellationToken cancellationToken)
    {
        try
        {
            if (accept is null)
            {
                await _dialogService.AlertAsync(
                    message, title, confirm, cancellationToken).ConfigureAwait(false);
                return InteractionResult.CONFIRMED;
            }

            return await _dialogService.ConfirmAsync(
                message, title, accept, confirm, cancellationToken).ConfigureAwait(false)
                ? InteractionResult.PERFORMING_CALIBRATION
                : InteractionResult.CONFIRMED;
        }
        catch (OperationCanceledException)
        {
            return InteractionResult.CANCELLED;
        }
    }

    private void OnDisplayConfirmed(
        Task<InteractionResult> task,
        AnomalyAlarm anomalyAlarm)
    {
        //in case the user acknowledged the alert,
        //the task completes successfully so we can continue
        //if the user didnt -> the operation got canceled,
        //so we want to keep displaying the alarm
        if (task.IsCanceled ||
            task.IsFaulted ||
            task.Result == InteractionResult.CANCELLED)
        {
            _logger.Information(
                $"Alert dialog for alarm {anomalyAlarm.Message} has been cancelled or faulted");
            return;
        }

        //we reset the alert state in the alert service,
        //so the next time an alarm is posted, an alert is displayed again.
        //This is important because the alarm anomaly logic may switch to
        //another alarm at the same time the user acknowledges the alert.
        lock (_lock)
        {
            _currentAlarm = AnomalyAlarm.None(AnomalyValue.NONE);
            _currentDisplayCancellation = null;
        }

        // Raised after the lock is released, so handlers run without holding _lock.
        AcknowledgeAlarmMask(anomalyAlarm.Message);

        if (task.Result == InteractionResult.PERFORMING_CALIBRATION &&
            anomalyAlarm.Message == AlarmMessageValue.ANOMALY_IN_SPREADPATTERN)
        {
            _logger.Information(
                $"Alert dialog for alarm {anomalyAlarm.Message} has been interacted with. User chose to do optimizations");

            //navigate to the optimization page
            _mainThread.BeginInvokeOnMainThread(
                () => NavigationService.NavigateAsync("/ChooseOptimizationPage"));
            return;
        }

        _logger.Information(
            $"Alert dialog for alarm {anomalyAlarm.Message} has been interacted with. User chose to confirm the warning");
    }

    #endregion
}
