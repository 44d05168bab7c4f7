/*
 * Backs a modal that shows one material favorite. SetMaterialFavorite loads the favorite, its
 * model, the measurement system and up to five mix components into bindable state, then raises
 * notifications for the values computed from them. Each command hands the currently selected
 * favorite to a callback the owner supplied at construction, for diary, edit, delete or save.
 * CloseModalCommand hides the modal and clears the selection, so it must run after any callback
 * that still needs the favorite.
 */
using System;
using System.Windows.Input;
using SpreaderToolbox.Models.DiaryModels;
using CommunityToolkit.Mvvm.Input;
using Prism.Mvvm;
using Xamarin.Forms;
using SpreaderToolbox.Units;
using SpreaderToolbox.Core.Extensions;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.UserDependencies;
using SpreaderToolbox.Resx;
using System.Linq;
using MeasurementSystem = Unit_Conversion.Enums.MeasurementSystem;

namespace SpreaderToolbox.ViewModels.CustomViewsViewModel.MaterialViewsViewModel
{

    public class MaterialOptionViewViewModel : BindableBase
    {
        private readonly IValueFormattingService valueFormattingService;

        public MaterialOptionViewViewModel(Action<MaterialFavorite> goToDiary, Action<MaterialFavorite> edit, Action<MaterialFavorite> delete, Action<MaterialFavorite> saveCallBack, IValueFormattingService valueFormattingService)
        {
            SaveCallBack = saveCallBack;
            GoToDiary = goToDiary;
            Edit = edit;
            Delete = delete;
            this.valueFormattingService = valueFormattingService;
        }

        /// <summary>
        /// Every read of a command getter builds a new RelayCommand, and each lambda reads
        /// SelectedMaterialFavorite when it executes, so after closing it passes null to the
        /// callback.
        /// </summary>
        public ICommand GoToDiaryCommand => new RelayCommand(() => GoToDiary.Invoke(SelectedMaterialFavorite));
        public ICommand StarTapCommand => new RelayCommand(StarTapped);
        public ICommand editCommand => new RelayCommand(() => Edit.Invoke(SelectedMaterialFavorite));
        /// <summary>
        /// Delete runs before closing because closing sets SelectedMaterialFavorite to null; in the
        /// reverse order the callback would receive null.
        /// </summary>
        public ICommand deleteCommand => new RelayCommand(() =>
        {
            Delete.Invoke(SelectedMaterialFavorite);
            CloseModalCommand.Execute(null);
        });

        /// <summary>
        /// SelectedMaterialFavoriteModel, StarSource and the three easy arrays are not reset here
        /// and keep their last values until the next SetMaterialFavorite.
        /// </summary>
        public ICommand CloseModalCommand => new RelayCommand(() => {
                    MaterialChooserIsVisible = false;
                    SelectedMaterialFavorite = null;
                    SelectedMaterialImage = null;
                    SelectedCountrySource = null;
                });
        
        #region Backing Fields
        private bool materialChooserIsVisible = false;
        private MaterialFavorite selectedMaterialFavorite;
        private MaterialFavoriteModel selectedMaterialFavoriteModel;
        private ImageSource starSource;
        private ImageSource selectedMaterialImage;
        private ImageSource selectedCountrySource;
        /// <summary>
        /// Set only by SetMaterialFavorite and used to format Diameter and BulkDensity; it raises
        /// no notification of its own.
        /// </summary>
        private MeasurementSystem measurementSystem;
        private bool invalidData;
        /// <summary>
        /// The three easy arrays are parallel: index i holds whether mix component i exists, its
        /// rounded amount and its name.
        /// </summary>
        private bool[] _easyActive;
        private double[] _easyPercentages;
        private string[] _easyNames;
        private bool isForEasymix;
        public Action<MaterialFavorite> SaveCallBack {get; set;}
        public Action<MaterialFavorite> GoToDiary {get; set;}
        public Action<MaterialFavorite> Edit { get; set; }
        public Action<MaterialFavorite> Delete { get; set; }
        #endregion

        #region Property Accessors

        #region Image Properties
        public ImageSource CrossImageResource => Selviria.IoM.UIFramework.Extensions.IconFontExtensions.ToIconFont(Selviria.IoM.UIFramework.Icons.CLOSE, "UIFrameworkIcons", null, 24);
        public ImageSource densityImageBigSource => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_schuettdichte.png");
        public ImageSource sizeIconBigSource => ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_durchmesser.png");
        public ImageSource delIcon => ImageSource.FromResource("SpreaderToolbox.Resources.ButtonIcons.icon_button_loeschen.png");
        public ImageSource SelectedMaterialImage { get => selectedMaterialImage; set => SetProperty(ref selectedMaterialImage, value); }
        public ImageSource StarSource { get => starSource; set => SetProperty(ref starSource, value); }
        public ImageSource SelectedCountrySource { get => selectedCountrySource; set => SetProperty(ref selectedCountrySource, value); }
        #endregion

        /// <summary>
        /// Computed properties like this one have no backing field; they refresh only when
        /// SetMaterialFavorite raises their names, so changing IsForEasymix later does not notify
        /// nextText.
        /// </summary>
        public string nextText => IsForEasymix ? AppResources.AddToEasymix : AppResources.AddToDiary;
        /// <summary>
        /// With no favorite or no filter element, the null-conditional chain hands null to the
        /// formatter, and the formatting service decides how that is shown.
        /// </summary>
        public string Diameter => valueFormattingService.FormatValueWithUnit(measurementSystem, SelectedMaterialFavorite?.appFilterElement?.kdMittel, MeasurementType.DIAMETER);
        public string BulkDensity => valueFormattingService.FormatValueWithUnit(measurementSystem, SelectedMaterialFavorite?.appFilterElement?.weight1L, MeasurementType.BULKDENSITY);
        public bool onlyEasymix => SelectedMaterialFavorite?.IsEasyMix() == true;

        public bool MaterialChooserIsVisible { get => materialChooserIsVisible; set => SetProperty(ref materialChooserIsVisible, value); }
        public bool InvalidData { get => invalidData; set => SetProperty(ref invalidData, value); }
        public bool IsForEasymix { get => isForEasymix; set => SetProperty(ref isForEasymix, value); }
        public MaterialFavorite SelectedMaterialFavorite { get => selectedMaterialFavorite; set => SetProperty(ref selectedMaterialFavorite, value); }
        public MaterialFavoriteModel SelectedMaterialFavoriteModel { get => selectedMaterialFavoriteModel; set => SetProperty(ref selectedMaterialFavoriteModel, value); }
        public bool[] easyActive { get => _easyActive; set => SetProperty(ref _easyActive, value); }
        public double[] easyPercentages { get => _easyPercentages; set => SetProperty(ref _easyPercentages, value); }
        public string[] easyNames { get => _easyNames; set => SetProperty(ref _easyNames, value); }

        #endregion

        #region Methods
        public void SetMaterialFavorite(MeasurementSystem measurementSystem, MaterialFavorite materialFavorite, MaterialFavoriteModel materialFavoriteModel)
        {
            // A null favorite is ignored completely, and the previous favorite, arrays and
            // measurement system stay in place.
            if (materialFavorite != null)
            {
                this.measurementSystem = measurementSystem;
                SelectedMaterialFavorite = materialFavorite;
                SelectedMaterialFavoriteModel = materialFavoriteModel;
                // Fresh arrays of length five replace the old ones, so components from an earlier
                // favorite never linger; a sixth component would throw IndexOutOfRangeException at
                // index 5.
                easyActive = new bool[5];
                easyNames = new string[5];
                easyPercentages = new double[5];
                // False when the component list is null or empty; the arrays then stay all false,
                // null and 0.
                if(materialFavorite?.appFilterElement?.appFilterMixComponents?.Any() == true)
                {
                    for (int i = 0; i < materialFavorite.appFilterElement.appFilterMixComponents.Count; i++)
                    {
                        easyActive[i] = true;
                        // A missing amount counts as 0, and Math.Round uses banker's rounding by
                        // default, so 12.5 becomes 12 while 13.5 becomes 14.
                        easyPercentages[i] = Math.Round(materialFavorite.appFilterElement.appFilterMixComponents[i].Amount.GetValueOrDefault());
                        easyNames[i]= materialFavorite.appFilterElement.appFilterMixComponents[i].name;
                    }

                    // Writing into array elements does not pass through the setters, and the
                    // setters fired while the arrays were still empty, so bindings must be told
                    // again here.
                    RaisePropertyChanged(nameof(easyPercentages));
                    RaisePropertyChanged(nameof(easyActive));
                    RaisePropertyChanged(nameof(easyNames));
                }
                RaisePropertyChanged(nameof(onlyEasymix));

                RaisePropertyChanged(nameof(nextText));
                RaisePropertyChanged(nameof(BulkDensity));
                RaisePropertyChanged(nameof(Diameter));
            }
        }

        private void StarTapped()
        {
            // A null hasStar counts as false, so the first tap sets it to true; with no favorite
            // selected this line throws NullReferenceException.
            SelectedMaterialFavorite.hasStar = !SelectedMaterialFavorite.hasStar.GetValueOrDefault();
            if (SelectedMaterialFavorite.hasStar.GetValueOrDefault())
            {
                StarSource = ImageSource.FromResource("SpreaderToolbox.Resources.Diverses.filled_star.png");
            }
            else
            {
                StarSource = ImageSource.FromResource("SpreaderToolbox.Resources.Diverses.empty_star.png");
            }

            // The save callback receives the same instance whose flag was just flipped, after the
            // icon already matches it.
            SaveCallBack.Invoke(SelectedMaterialFavorite);
        }
        #endregion
    }
}
