/*
 * Backs a page that starts material selection for an acquired machine profile, offering name
 * search, favorites, an easy-mix route and a QR scan. OnProfileAcquired, overriding the base class
 * hook, discards any leftover easy-mix state, creates a fresh diary state that holds the profile,
 * and fills the strings, images and flags the view binds to. The constructor wires each command to
 * a private method that navigates onward. The back command empties the diary state before going
 * home, and the QR command asks for camera permission before opening the scanner.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Commands;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.Services;
using Selviria.IoM.UIFramework.ViewModels.Buttons;
using Selviria.IoM.UIFramework.ViewModels.Overlays;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using CommunityToolkit.Mvvm.Input;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.DependencyServices.StateServiceInterface;
using SpreaderToolbox.QR.Services;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Services.System;
using SpreaderToolbox.Synchronization.Locking;
using Unit_Conversion.Enums;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SpreaderToolbox.ViewModels.MaterialFolder;

public class MaterialChooserPageViewModel : BaseMachineProfileLockViewModel
{

    public MaterialChooserPageViewModel(Prism.Services.IPageDialogService pageDialogService,
        INavigationStackService navigationStackService,
        IPropertyService propertyService,
        IMachineProfileRepository machineProfileRepository,
        IImageFactory imageFactory,
        IDiaryStateService diaryStateService,
        IMaterialFavoriteService materialFavoriteService,
        ILockManager lockManager,
        IReportService reportService,
        IQrNavigationService qrNavigationService,
        IOverlayService dialogService)
        : base(pageDialogService, navigationStackService, machineProfileRepository, propertyService, lockManager, reportService)
    {
        this.imageFactory = imageFactory;
        this.diaryStateService = diaryStateService;
        this.materialFavoriteService = materialFavoriteService;
        this.qrNavigationService = qrNavigationService;
        this.dialogService = dialogService;
        // Each command wraps an async method, so the view triggers navigation without blocking and
        // each method awaits its own navigation call.
        this.searchNameCommand = new AsyncRelayCommand(this.SearchName);
        this.materialFavCommand = new AsyncRelayCommand(this.NavFavorite);
        this.LeftImageCommand = new AsyncRelayCommand(this.Cancel);
        this.easyMixCommand = new AsyncRelayCommand(this.EasyMix);
        this.scanQrCommand = new AsyncRelayCommand(this.NavigateToQrScannerPage);
    }

    public ICommand materialFavCommand { get; set; }

    public ICommand searchNameCommand { get; set; }

    public ICommand easyMixCommand { get; set; }

    public ICommand scanQrCommand { get; set; }

    public ICommand LeftImageCommand { get; set; }

    public ImageSource searchNameSource { get { return ImageSource.FromResource("SpreaderToolbox.Resources.ButtonIcons.icon_suche.png"); } }

    public ImageSource favNameSource { get { return ImageSource.FromResource("SpreaderToolbox.Resources.Diverses.filled_star.png"); } }

    public ImageSource qrCodeSource { get { return ImageSource.FromResource("SpreaderToolbox.Resources.ButtonIcons.icon_qrcode_gross.png"); } }

    public ImageSource easymixSource { get { return ImageSource.FromResource("SpreaderToolbox.Resources.ButtonIcons.icon_duenger_gross.png"); } }

    public ImageSource LeftImageSource { get { return Icons.ARROW_LEFT.ToIconFont("UIFrameworkIcons"); } }

    /// <summary>
    /// A plain auto-property with no change notification, so OnProfileAcquired raises
    /// PropertyChanged for it by name once it has been assigned.
    /// </summary>
    public ImageSource streuerImageSource { get; set; }

    public ImageSource scheibeSource
    {
        get
        {
            return ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_streuscheibe.png");
        }
    }

    private ImageSource workingWidthSource;

    public ImageSource WorkingWidthSource
    {
        get => workingWidthSource;
        set => SetProperty(ref workingWidthSource, value);
    }
    public string PageTitle { get => AppResources.MaterialSearch; }

    public bool QRIsVisible { get => true; }

    private string _discs;
    public string discs
    {
        get => this._discs;
        set => SetProperty(ref this._discs, value);
    }

    private string _workingWidths;

    public string workingWidths
    {
        get => this._workingWidths;
        set => SetProperty(ref this._workingWidths, value);
    }

    private bool _easyMixEnabled;
    public bool easyMixEnabled
    {
        get => this._easyMixEnabled;
        set => SetProperty(ref this._easyMixEnabled, value);
    }

    private bool favoritesEnabled;
    public bool FavoritesEnabled
    {
        get => favoritesEnabled;
        set => this.SetProperty(ref favoritesEnabled, value);
    }


    private readonly IImageFactory imageFactory;
    private readonly IDiaryStateService diaryStateService;
    private readonly IMaterialFavoriteService materialFavoriteService;
    private readonly IQrNavigationService qrNavigationService;
    private readonly IOverlayService dialogService;

    /// <summary>
    /// Builds the page state from the profile in a fixed order: image, diary state, easy-mix flag,
    /// width text, disc text, width icon, and finally notifications and the favorites lookup on the
    /// main thread.
    /// </summary>
    protected override async Task OnProfileAcquired(MachineProfile profile)
    {
        if (profile == null) throw new ArgumentNullException(nameof(profile));

        // Confidential profiles get one fixed bundled image instead of the factory lookup by
        // machine type.
        if (profile.confidential == true)
        {
            streuerImageSource = ImageSource.FromResource("SpreaderToolbox.Resources.Streuer.zats_small_proto.png");
        }
        else
        {
            this.streuerImageSource = this.imageFactory
                .GetImageSource(profile.spreader.machineType, SpreaderToolbox.Services.System.ImageFactory.ImageSize.IMGNORMAL);
        }

        //prüfe ob ein bereits fertiger Easymix State besteht
        //ja -> komplett löschen
        if (diaryStateService.easymixState != null)
        {
            diaryStateService.ClearEasymixState();
        }
        //DiaryState erstellen
        await this.diaryStateService.InitializeDiaryState().ConfigureAwait(true);
        // Assigned only after the awaited initialization, so the profile lands on the newly
        // created diary state rather than a previous one.
        diaryStateService.diaryState.profile = profile;

        //easyMix-Button anzeigen (nur für ZATS möglich)
        if (profile.spreader.settingsMachineType.Equals("ZATS")) easyMixEnabled = true;

        // Builds a comma-separated width label. For example, UseMaxWorkingWidth true with widths
        // 24 and 27 gives the MaximumAreaCoverage text followed by ", 24, 27". With the flag false
        // the result is "24, 27". A null width list leaves the label empty even when the flag is
        // set, and the numbers follow the current culture's formatting.
        string tempworkingWidth = string.Empty;
        if (profile.workingWidths is not null)
        {
            if (profile.UseMaxWorkingWidth)
            {
                tempworkingWidth = AppResources.MaximumAreaCoverage;
            }

            foreach (double width in profile.workingWidths)
            {
                if (string.IsNullOrEmpty(tempworkingWidth))
                    tempworkingWidth = width.ToString();
                else
                    tempworkingWidth += ", " + width.ToString();
            }
        }
        workingWidths = tempworkingWidth;

        string tempdiscs = string.Empty;
        if (profile.spreader?.discs is not null)
        {
            // Each disc contributes its publicName, or its name when publicName is null. If the
            // first entry yields null, the text is still empty, so the next disc starts the list
            // without a leading separator.
            foreach (Disc disc in profile.spreader?.discs)
            {
                if (string.IsNullOrEmpty(tempdiscs))
                    tempdiscs = disc?.publicName ?? disc?.name;
                else
                    tempdiscs += ", " + (disc?.publicName ?? disc?.name);
            }
        }
        discs = tempdiscs;

        // Reads the unit type from the diary state's own diary, not from the profile parameter,
        // and compares it case-insensitively with the METRIC enum name. A null anywhere in that
        // chain, or any other value, selects the feet icon.
        if (string.Equals(diaryStateService?.diaryState?.diary?.machineProfile?.unitType, MeasurementSystem.METRIC.ToString(), StringComparison.OrdinalIgnoreCase))
        {
            WorkingWidthSource = ImageSource.FromResource("SpreaderToolbox.Resources.Icons.working_width_meters.png");
        }
        else
        {
            WorkingWidthSource = ImageSource.FromResource("SpreaderToolbox.Resources.Icons.working_width_feet.png");
        }

        // The property notifications and the favorites lookup run on the UI thread. The outer
        // await lasts until the lambda's own awaited favorites check finishes, so
        // OnProfileAcquired completes only after FavoritesEnabled is set.
        await Device.InvokeOnMainThreadAsync(async () =>
        {
            RaisePropertyChanged("streuerImageSource");
            RaisePropertyChanged("workingWidths");
            RaisePropertyChanged("discs");
            RaisePropertyChanged("easyMixEnabled");

            // Favorites are checked per settings machine type, the same value that decides whether
            // easy mix is offered.
            bool favsEnabled = await materialFavoriteService.CheckForFavoritesByType(profile.spreader.settingsMachineType);
            FavoritesEnabled = favsEnabled;
        });
    }

    private async Task NavFavorite()
    {
        await NavigateTo("MaterialOverviewPage").ConfigureAwait(true);
    }

    private async Task SearchName()
    {
        await NavigateTo("SearchPage").ConfigureAwait(true);
    }

    private async Task EasyMix()
    {
        // Adds or overwrites the only_easymix flag in the inherited parameters. This is the one
        // difference from the favorites command, which opens the same page without parameters.
        parameters = NavigationParameterService.AddOrUpdateParameter(parameters, "only_easymix", true);
        await NavigateTo("MaterialOverviewPage", parameters).ConfigureAwait(true);
    }

    private async Task Cancel()
    {
        // The diary state is emptied before navigating home, so a later visit starts from the
        // fresh state that OnProfileAcquired creates.
        this.diaryStateService?.CleanDiaryState();
        await this.NavigateHome().ConfigureAwait(true);
    }

    private async Task NavigateToQrScannerPage()
    {
        // This may prompt the user. Only Granted opens the scanner; every other status, such as
        // Denied or Restricted, shows the overlay instead.
        var status = await Permissions.RequestAsync<Permissions.Camera>();

        if (status == PermissionStatus.Granted)
        {
            await qrNavigationService.GoToScannerPage();
        }
        else
        {
            // Builds the missing-permission dialog from the localized title, description and OK
            // label. Its command closes the overlay, and no second button text is supplied.
            var viewModel = new DefaultDialogViewModel
                            (
                                AppResources.Qr_Error_MissingPermission_Title,
                                AppResources.Qr_Error_MissingPermission_Description,
                                null,
                                AppResources.DisplayAlertOk,
                                new OverlayCommand(null, null, OverlayCloseType.CLOSE_AFTER)
                            );

            await dialogService.ShowOverlay(viewModel);
        }
    }
}
