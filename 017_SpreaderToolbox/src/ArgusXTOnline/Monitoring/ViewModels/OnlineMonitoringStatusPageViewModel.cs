/*
 * Drives the online monitoring status page: it shows the latest monitoring status and a two-row
 * table of angle and width figures, and it toggles monitoring in the shared settings.
 * OnNavigatedTo first copies the current status, then subscribes to StatusChanged, takes an idle
 * lock and registers the canvas painter's events. Each status event then pushes three angle and
 * three width values into the two row view models. OnNavigatedFrom undoes those steps and drops
 * the lock. OnRemovedFromViewStack removes the subscription and painter events again.
 */
using System;
using System.Collections.Generic;
using Nito.AsyncEx;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using SpreaderToolbox.ArgusXTOnline.Drawing.Services;
using SpreaderToolbox.ArgusXTOnline.Lifecycle.Services;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Models;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Services;
using SpreaderToolbox.ArgusXTOnline.Monitoring.ViewModels.ItemViewModels;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.DependencyServices.StateServiceInterface;
using SpreaderToolbox.Resources;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Services;
using SpreaderToolbox.ViewModels;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace SpreaderToolbox.ArgusXTOnline.Monitoring.ViewModels;

#nullable enable
public class OnlineMonitoringStatusPageViewModel: BaseViewModel
{
    private readonly IOnlineMonitoringStatusService _statusService;
    private readonly IDisplayIdleService _displayIdleService;
    private readonly IArgusXTLifecycleService _lifecycleService;
    private readonly IOnlineMonitoringService _onlineMonitoringService;
    /// <summary>
    /// Set only while the page is shown; disposing it releases the idle lock.
    /// </summary>
    private IDisposable? _acquireIdleLockDisposable;
    private OnlineMonitoringStatus _status;
    private readonly ArgusXTTableGridItemViewModel _angleValuesItemViewModel;
    private readonly ArgusXTTableGridItemViewModel _widthValueItemViewModel;
    /// <summary>
    /// Bound to the table grid; any int is stored as given, with no check against the two rows.
    /// </summary>
    private int _tableGridSelectedItemIndex;

    /// <summary>
    /// Read from the service on every access, so nothing is cached here.
    /// </summary>
    private OnlineMonitoringSettings Settings => _onlineMonitoringService.Settings;

    public OnlineMonitoringStatusPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, INavigationStackService navigationStackService, IOnlineMonitoringStatusService statusService, IDisplayIdleService displayIdleService, IArgusXTLifecycleService lifecycleService, IReferenceCirclePainter circlePainter, IOnlineMonitoringService onlineMonitoringService, IDiaryAccessor diaryAccessor): base(navigationService, pageDialogService, navigationStackService) {
      _statusService = statusService;
      _displayIdleService = displayIdleService;
      _lifecycleService = lifecycleService;
      _onlineMonitoringService = onlineMonitoringService;

      LeftImageCommand = new Command(Cancel);
      triggerSpreadQualityTestCommand = new Command(TriggerSpreadQualityTestCommand);

      InfoButtonClickedCommand = new Command(DoInfoButtonClicked);

      ArgusXtCanvasPainterViewModel = new ArgusXTCanvasPainterViewModel(circlePainter);

      // Any null along this chain (accessor, favorite, filter element or name) yields an empty
      // string, which makes ShowMaterialInfo false.
      MaterialName = diaryAccessor?.GetMaterialFavorite()?.appFilterElement?.name ?? string.Empty;
      var diaryTestDescription = diaryAccessor?.GetTestDescription();
      DiaryTestDescription = string.IsNullOrWhiteSpace(diaryTestDescription) ? "-" : diaryTestDescription;

      _angleValuesItemViewModel = new ArgusXTTableGridItemViewModel(AppResources.ArgusXTonlineTramLinePairNormalizedThrowingAngle);
      _widthValueItemViewModel = new ArgusXTTableGridItemViewModel(AppResources.ArgusXTonlineTramLinePairNormalizedThrowingWidth);

      // This order fixes the row indexes: the angle row is 0 and the width row is 1.
      // TableGridSelectedItemIndex and TableGridItemsCount, which is always 2, rely on it.
      TableGridViewItems = new List<ArgusXTTableGridItemViewModel>{_angleValuesItemViewModel, _widthValueItemViewModel};
    }

    private void DoInfoButtonClicked() =>
      NavigateTo("OnlineMonitoringLegendPage").Ignore();

    public override void OnNavigatedTo(INavigationParameters parameters)
    {
      base.OnNavigatedTo(parameters);

      _lifecycleService.UpdateArgusXTVisibility(true);
      // Only Status is seeded here; the table rows keep their dash placeholders until the first
      // StatusChanged event fills them.
      Status = _statusService.Status;
      _statusService.StatusChanged += OnStatusChanged;
      _acquireIdleLockDisposable = _displayIdleService.AcquireIdleLock();
      ArgusXtCanvasPainterViewModel.RegisterEvents();
    }

    public override void OnNavigatedFrom(INavigationParameters parameters)
    {
      ArgusXtCanvasPainterViewModel.UnregisterEvents();
      _lifecycleService.UpdateArgusXTVisibility(false);
      _statusService.StatusChanged -= OnStatusChanged;
      // Clearing the field after disposing means a second OnNavigatedFrom does not dispose the
      // same lock again.
      _acquireIdleLockDisposable?.Dispose();
      _acquireIdleLockDisposable = null;

      base.OnNavigatedFrom(parameters);
    }

    public Command LeftImageCommand { get; }

    public ImageSource LeftImageSource => NamedResource.Icon("icon_arrow_back");

    public string PageTitle => AppResources.ArgusXTonline;

    public ArgusXTCanvasPainterViewModel ArgusXtCanvasPainterViewModel { get;  }

    public System.Windows.Input.ICommand InfoButtonClickedCommand { get; }

    public ImageSource IconNoteSource => NamedResource.Icon("icon_vorgangsname");

    public bool IsMonitoringEnabled
    {
      get => Settings.IsMonitoringEnabled;
      set
      {
        // The settings update is not awaited, and the property notifications are raised right
        // away. ShowMaterialInfo is raised as well because it depends on IsMonitoringEnabled. The
        // rows are cleared so that figures from before the toggle are not left on screen.
        _onlineMonitoringService.UpdateSettings(Settings.With(value)).Ignore();
        RaisePropertyChanged(nameof(IsMonitoringEnabled));
        RaisePropertyChanged(nameof(ShowMaterialInfo));
        _angleValuesItemViewModel.ResetValues();
        _widthValueItemViewModel.ResetValues();
      }
    }

    public IReadOnlyCollection<ArgusXTTableGridItemViewModel> TableGridViewItems { get; }

    public string MaterialName { get; }

    public string DiaryTestDescription { get; }

    /// <summary>
    /// For example, with monitoring enabled and a blank material name, this is false.
    /// </summary>
    public bool ShowMaterialInfo => IsMonitoringEnabled && !string.IsNullOrWhiteSpace(MaterialName);

    public ImageSource RecommendSpreadQualityTestImageSource => NamedResource.Icon("ic_action_error_triangle");

    public Command triggerSpreadQualityTestCommand { get; }

    public OnlineMonitoringStatus Status {
      get => _status;
      private set => SetProperty(ref _status, value);
    }

    public int TableGridItemsCount => TableGridViewItems.Count;

    public int TableGridSelectedItemIndex
    {
      get => _tableGridSelectedItemIndex;
      set => SetProperty(ref _tableGridSelectedItemIndex, value);
    }

    private void Cancel()
    {
      this.NavigateBack();
    }

    private void TriggerSpreadQualityTestCommand()
    {
      // Navigation is marshalled onto the main thread, and the returned task is discarded.
      _ = Xamarin.Forms.Device.InvokeOnMainThreadAsync(() => NavigateTo("ChooseOptimizationPage"));
    }

    /// <summary>
    /// Each row receives the tram line pair average, the PT1 value and the anomaly detection
    /// reference, in that order, matching the UpdateValues parameters.
    /// </summary>
    private void OnStatusChanged(object sender, OnlineMonitoringStatusChangedEventArgs e) {
      Status = e.Status;
      _angleValuesItemViewModel.UpdateValues(
          Status.TramLinePairAverage.Angle,
          Status.PT1Value.Angle,
          Status.SpreadingTableAnomalyDetectionReference.Angle);
      _widthValueItemViewModel.UpdateValues(
          Status.TramLinePairAverage.Width,
          Status.PT1Value.Width,
          Status.SpreadingTableAnomalyDetectionReference.Width);
    }

    /// <summary>
    /// This repeats the unsubscribe and painter cleanup for a page that leaves the stack. It does
    /// not touch the idle lock or the visibility flag.
    /// </summary>
    public override void OnRemovedFromViewStack()
    {
      base.OnRemovedFromViewStack();
      _statusService.StatusChanged -= OnStatusChanged;
      ArgusXtCanvasPainterViewModel.UnregisterEvents();
    }
}
