/*
 * Wraps a DiaryModel as a bindable carousel card. The constructor picks metric or imperial icons
 * from the diary's MeasurementSystem, stores the supplied images, wires TapCommand to
 * HandleSelection and then builds the text item view models. A tap flips IsSelected only while
 * IsSelectable is true. The IsSelected setter restyles the border and then runs
 * DiarySelectionCommand with the diary's guid, if one is set. ArgusXtInfoCommand is forwarded to
 * ArgusXtItem, so it can only be assigned after the constructor has created that item.
 */
using System.Windows.Input;
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Converters;
using Selviria.IoM.UIFramework.Extensions;
using CommunityToolkit.Mvvm.Input;
using Prism.Mvvm;
using SpreaderToolbox.Core.Resources;
using SpreaderToolbox.Models.DiaryModels;
using SpreaderToolbox.Resources;
using SpreaderToolbox.ViewModels.ItemViewModels;
using Unit_Conversion.Enums;
using Xamarin.Forms;

namespace SpreaderToolbox.Models.UI.CustomListItems
{
    public class DiaryCarouselItem :
        BindableBase
    {
        public DiaryCarouselItem(
            DiaryModel diaryModel,
            ImageSource machineImage,
            ImageSource materialImage)
        {
            this.DiaryModel = diaryModel;
            
            // Only Metric gets the meters icon; every other measurement system falls through to
            // the feet icon.
            this.IconWorkingWidthSource = diaryModel.MeasurementSystem == MeasurementSystem.Metric ? NamedResource.Icon(IconName.WORKING_WIDTH_METERS) : NamedResource.Icon(IconName.WORKING_WIDTH_FEET);
            // The spread-rate glyph is drawn from the icon font using ICON_COLOR and ICON_SIZE.
            // Both are set before any instance is built, because one is a const and the other is
            // static readonly.
            this.IconSpreadVolumeSource = diaryModel.MeasurementSystem == MeasurementSystem.Metric ? MySpreaderIcons.SPREAD_RATE.ToIconFont("myspreader_iconfont", ICON_COLOR, ICON_SIZE) : MySpreaderIcons.SPREAD_RATE_US.ToIconFont("myspreader_iconfont", ICON_COLOR, ICON_SIZE);

            this.MaterialImageSource = materialImage;
            this.MachineImageSource = machineImage;

            // DiarySelectionCommand is not set here; callers assign it later, which is why
            // IsSelected checks it for null.
            this.TapCommand = new RelayCommand(HandleSelection);

            // Must run after DiaryModel is assigned, because every item it builds reads from
            // DiaryModel.
            this.InitializeTextItemViewModels();
        }

        private void InitializeTextItemViewModels()
        {
            // A null IsArgusXtActivated is treated as false.
            ArgusXtItem = new ArgusXtTextItemViewModel(DiaryModel.IsArgusXtActivated.GetValueOrDefault());

            // A null or empty TestDescription is shown as "-".
            NoteItem = new TextItemViewModel()
            {
                Text = string.IsNullOrEmpty(DiaryModel.TestDescription) ? "-" : DiaryModel.TestDescription,
                IsLeftIconVisible = true,
                IsRightIconVisible = false,
                LeftIconSource = NamedResource.Icon(IconName.ICON_VORGANGSNAME)
            };

            // Combines the volume with the unit text; for example, 250 on a metric diary gives
            // "250 kg/ha".
            SpreadVolumeItem = new TextItemViewModel()
            {
                Text = string.Format("{0} {1}", DiaryModel.CurrentSpreadSetting.SpreadVolume, this.ApplicationRateText),
                IsLeftIconVisible = true,
                IsRightIconVisible = false,
                LeftIconSource = NamedResource.Icon(IconName.ICON_AUSBRINGMENGE)
            };
        }

        private const double ICON_SIZE = 32;
        private static readonly Color ICON_COLOR = Colors.FontPrimary;

        private ImageSource materialImageSource;

        public ImageSource MaterialImageSource
        {
            get => this.materialImageSource;
            set => SetProperty(ref materialImageSource, value);
        }

        private ImageSource machineImageSource;
        public ImageSource MachineImageSource
        {
            get => this.machineImageSource;
            set => SetProperty(ref this.machineImageSource, value);
        }

        private ICommand argusXtInfoCommand;
        public ICommand ArgusXtInfoCommand
        {
            get => this.argusXtInfoCommand;
            set
            {
                // SetProperty returns true only when the value actually changes. Only then is the
                // command pushed to ArgusXtItem's right icon, so tapping that icon runs it.
                if(SetProperty(ref this.argusXtInfoCommand, value))
                {
                    this.ArgusXtItem.RightIconCommand = this.argusXtInfoCommand;
                }
            }
        }

        public ArgusXtTextItemViewModel ArgusXtItem { get; private set; }

        public TextItemViewModel NoteItem { get; private set; }
        public TextItemViewModel SpreadVolumeItem { get; private set; }

        public DiaryModel DiaryModel { get; }

        public ImageSource IconSpreaderSource => NamedResource.Icon(IconName.ICON_STREUER);

        private ImageSource iconWorkingWidthSource;
        public ImageSource IconWorkingWidthSource
        {
            get => this.iconWorkingWidthSource;
            set => SetProperty(ref this.iconWorkingWidthSource, value);
        }

        public ImageSource IconMaterialSource => NamedResource.Icon(IconName.ICON_DUENGER);

        private ImageSource iconSpreadVolumeSource;
        public ImageSource IconSpreadVolumeSource
        {
            get => this.iconSpreadVolumeSource;
            set => SetProperty(ref this.iconSpreadVolumeSource, value);
        }

        public ImageSource IconDiscTypeSource => NamedResource.Icon(IconName.ICON_STREUSCHEIBE);

        /// <summary>
        /// Starts visible until a caller hides it.
        /// </summary>
        private bool isRecentInfoVisible = true;
        public bool IsRecentInfoVisible
        {
            get => this.isRecentInfoVisible;
            set => SetProperty(ref isRecentInfoVisible, value);
        }

        
        /// <summary>
        /// Any system other than Metric is shown in lb/acre.
        /// </summary>
        public string ApplicationRateText => DiaryModel.MeasurementSystem == MeasurementSystem.Metric ? "kg/ha" : "lb/acre";

        public ICommand StartArgusXTCommand { get; set; }
        public ICommand DiarySelectionCommand { get; set; }
        public ICommand DiaryDetailsCommand { get; set; }
        public ICommand TapCommand { get; set; }

        /// <summary>
        /// When IsSelectable is false, taps are ignored and the selection stays as it is.
        /// </summary>
        private void HandleSelection()
        {
            if (this.IsSelectable)
            {
                this.IsSelected = !IsSelected;
            }
        }

        public bool IsSelectable { get => isSelectable; set => SetProperty(ref isSelectable, value); }

        private bool isSelectable;


        private bool isSelected;
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                // The selected state uses a 2-wide border in one colour; the unselected state uses
                // a 1-wide border in the default colour. This styling is reapplied on every
                // assignment.
                this.OuterFrameBorderColor = value ? Color.FromHex("FE6A00") : Color.FromHex("D8D8D8");
                this.BorderWidth = value ? 2 : 1;


                this.SetProperty(ref this.isSelected, value);

                // Runs for both selecting and deselecting, so the command receives the same
                // DiaryGuid either way.
                if (DiarySelectionCommand != null && this.DiarySelectionCommand.CanExecute(DiaryModel.DiaryGuid))
                {
                    this.DiarySelectionCommand.Execute(this.DiaryModel.DiaryGuid);
                }     
            }
        }

        /// <summary>
        /// Initial colour matches the unselected colour used in IsSelected.
        /// </summary>
        public Color outerFrameBorderColor = Color.FromHex("D8D8D8");
        public Color OuterFrameBorderColor
        {
            get => this.outerFrameBorderColor;
            set => SetProperty(ref outerFrameBorderColor, value);
        }

        /// <summary>
        /// 1 while unselected and 2 while selected, as set by IsSelected.
        /// </summary>
        public int borderWidth = 1;
        public int BorderWidth
        {
            get => this.borderWidth;
            set => SetProperty(ref this.borderWidth, value);
        }

        public bool IsShowDetailsVisible { get => this.isShowDetailsVisible; set => SetProperty(ref isShowDetailsVisible, value); }

        private bool isShowDetailsVisible;

        public string DiaryId => DiaryModel.DiaryId;

    }
}
