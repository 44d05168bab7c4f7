/*
 * View-model state for a page that pairs a diary with a current and a previous spread setting,
 * plus localized labels and embedded icons. The diary, both settings and the sync flag are written
 * through the base class's SetProperty. The nullable numbers and the command are plain
 * auto-properties and raise no change notification. No method here links these values; other code
 * fills and reads them.
 */
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using Prism.Navigation;
using Prism.Services;
using SpreaderToolbox.Resx;
using Xamarin.Essentials;
using Xamarin.Forms;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;

namespace SpreaderToolbox.ViewModels.OptimizationFolder.Extensions
{
    public class TrichterPageExtension : BaseViewModel
    {
        private Diary _diary;
        private SpreadSetting _spreadSetting;
        private SpreadSetting _oldSetting;
        private bool _isSync;
        /// <summary>
        /// Only forwards the injected services to the base view model and sets no state of its own.
        /// </summary>
        public TrichterPageExtension(INavigationService navigationService
            , IPageDialogService pageDialogService, INavigationStackService navigationStackService) : base(navigationService, pageDialogService, navigationStackService)
        {

        }

        /// <summary>
        /// Nullable, so a caller can leave a value unset rather than forcing zero.
        /// </summary>
        public double? schaufelKO { get; set; }
        public double? schaufelLO { get; set; }

        public int? rotSpeedO { get; set; }
        
        public int? einleitSystemO { get; set; }

        public Diary diary
        {
            get { return _diary; }
            set { SetProperty(ref _diary, value); }
        }

        public SpreadSetting spreadSetting
        {
            get { return _spreadSetting; }
            set { SetProperty(ref _spreadSetting, value); }
        }

        /// <summary>
        /// Held apart from spreadSetting; nothing here copies one into the other, so callers must
        /// fill both.
        /// </summary>
        public SpreadSetting oldSetting
        {
            get
            {
                return _oldSetting;
            }
            set
            {
                SetProperty(ref _oldSetting, value);

            }
        }

        /// <summary>
        /// Plain auto-property with no notification, so it must be assigned before the view binds
        /// to it or the view never sees it.
        /// </summary>
        public Command setSettingCommand { get; set; }
        

        public bool isSync
        {
            get { return _isSync; }
            set { SetProperty(ref _isSync, value); }
        }


        #region Properties

        /// <summary>
        /// Each get reads AppResources again, so the text follows whatever resource culture is
        /// current at that moment.
        /// </summary>
        public string workingWidthText
        {
            get
            {
                return AppResources.WorkingWidth;
            }
        }


        public string dropPointtext
        {
            get
            {
                return AppResources.DropPoint;
            }
        }

        public string vpositionText
        {
            get
            {
                return AppResources.VPosition;
            }
        }

        public string rotSpeed
        {
            get
            {
                return AppResources.RotationSpeed;
            }
        }

        public string argusText
        {
            get
            {
                return AppResources.ArgusWinkel;
            }
        }

        /// <summary>
        /// Each get builds a new ImageSource; the string must match the embedded resource name
        /// exactly or no image loads.
        /// </summary>
        public ImageSource dropPointSource
        {
            get
            {
                return ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_einleitsystem.png");
            }
        }

        public ImageSource rotSpeedSource
        {
            get
            {
                return ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_streuscheibendrehszahl.png");
            }
        }

        public ImageSource argusSource
        {
            get
            {
                return ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_wurfwinkel.png");
            }
        }

        /// <summary>
        /// Unlike the other icons, this one is loaded from the Diverses resource folder, not Icons.
        /// </summary>
        public ImageSource btImageSource
        {
            get
            {
                return ImageSource.FromResource("SpreaderToolbox.Resources.Diverses.icon_uebertrage.png");
            }
        }

        public ImageSource schaufelPosSource
        {
            get
            {
                return ImageSource.FromResource("SpreaderToolbox.Resources.Icons.icon_schaufelposition.png");
            }
        }

        #endregion
    }
}
