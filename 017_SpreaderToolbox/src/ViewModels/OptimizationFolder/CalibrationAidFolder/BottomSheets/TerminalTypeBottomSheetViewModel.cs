/*
 * Lets the user pick a terminal type from a bottom sheet and stores the choice in the calibration
 * aid service. The constructor creates the commands, then loads the options offered for the
 * diary's spreader machine type and marks the entry matching the service's current terminal type.
 * The navigation bar is built with the title and close icon. Running the item-selected command
 * writes the current SelectedItem's name back to the service.
 */
using Selviria.IoM.UIFramework.Commands;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.ViewModels.NavigationBar;
using Selviria.IoM.UIFramework.ViewModels.Overlays;
using CommunityToolkit.Mvvm.ComponentModel;
using SpreaderToolbox.CalibrationAid.Resx;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.Models.UI;
using SpreaderToolbox.Sources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using static Selviria.IoM.UIFramework.Icons;

namespace SpreaderToolbox.ViewModels.OptimizationFolder.CalibrationAidFolder.BottomSheets;

[ObservableObject]
public partial class TerminalTypeBottomSheetViewModel : BottomSheetViewModel, IBottomSheetWithNavigationViewModel {
    #region fields

    private readonly ICalibrationAidService _calibrationAidService;
    private TerminalTypeItem selectedItem;

    #endregion fields

    #region properties

    public ICommand ItemSelectedCommand { get; set; }
    public ImageSource CloseIconSource => CLOSE.ToIconFont("UIFrameworkIcons", null, 24d);
    public TerminalTypeItem SelectedItem { get => selectedItem; set { SetProperty(ref selectedItem, value); } }
    public ICommand CloseCommand { get; set; }
    public string TerminalTypeText => TranslationLoader.LoadCalibrationAidTranslation("TerminalType");
    public List<TerminalTypeItem> Options { get; private set; } = [];
    public INavigationBarViewModel NavigationBarViewModel { get; set; }

    #endregion properties

    #region constructor

    public TerminalTypeBottomSheetViewModel(ICalibrationAidService calibrationAidService) : base(false, false, true) {
        _calibrationAidService = calibrationAidService;

        // Commands must exist first, because InitializeVariables hands CloseCommand to the
        // navigation bar; reversing these calls would give it a null trailing command.
        InitializeCommands();
        InitializeVariables();
    }

    #endregion constructor

    #region methods

    public void InitializeVariables() {
        Options = TerminalTypeItemSources.GetAvailableTerminals(_calibrationAidService.GetDiary().machineProfile.spreader.machineType);

        // Only the first option whose name matches the stored terminal type is flagged; if none
        // matches, no option starts selected.
        TerminalTypeItem item = Options.FirstOrDefault(x => x.Name.Equals(_calibrationAidService.GetTerminalType())) ?? null;
        if (item != null) {
            item.IsSelected = true;
        }

        NavigationBarViewModel = new NavigationBarViewModel(TerminalTypeText) {
            TrailingImageSource = CloseIconSource,
            TrailingCommand = CloseCommand
        };

        // Options raises no change notification when assigned, so bound views learn of the new
        // list only through this call.
        OnPropertyChanged(nameof(Options));
    }

    private void InitializeCommands() {
        CloseCommand = new OverlayCommand(null!);
        ItemSelectedCommand = new OverlayCommand(async _ => await ItemSelected());
    }

    private Task ItemSelected() {
        // If nothing is selected, null is passed as the terminal type.
        _calibrationAidService.SetTerminalType(SelectedItem?.Name);
        return Task.CompletedTask;
    }

    #endregion methods
}
