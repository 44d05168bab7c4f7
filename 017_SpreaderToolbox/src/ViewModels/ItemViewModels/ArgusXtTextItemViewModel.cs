/*
 * Builds a list row for the ArgusXT observation feature whose status text, text colour and
 * right-hand icon all follow a single ArgusXtState value. The row starts hidden, with a fixed
 * title and left icon. Each time the state changes, the right icon is updated and every
 * state-dependent property raises a change notification, so a bound view only needs to set
 * ArgusXtState.
 */
using Selviria.IoM.UIFramework;
using SpreaderToolbox.Resources;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Spreading.Models;
using Xamarin.Forms;

namespace SpreaderToolbox.ViewModels.ItemViewModels
{
    public class ArgusXtTextItemViewModel : TextItemViewModel
    {
        public ArgusXtState argusXtState;
        public ArgusXtState ArgusXtState
        {
            get => argusXtState;
            set
            {
                // SetProperty returns false when the value is unchanged, so the icon update and
                // the extra notifications run only on a real change.
                if (SetProperty(ref argusXtState, value))
                {
                    UpdateRightIcon();
                    RaisePropertyChanged(nameof(ArgusXtText));
                    RaisePropertyChanged(nameof(ArgusXtTextColor));
                    RaisePropertyChanged(nameof(StartArgusXtButtonText));
                    RaisePropertyChanged(nameof(StartArgusXtButtonVisibility));
                }
            }
        }

        public bool StartArgusXtButtonVisibility => false;

        public System.Windows.Input.ICommand RightIconCommand { get; set; }
        /// <summary>
        /// The STORED state shows the retry label, and every other state shows the start label.
        /// </summary>
        public string StartArgusXtButtonText => ArgusXtState == ArgusXtState.STORED
            ? AppResources.ArgusXTOnlineSendingRetry
            : AppResources.ArgusXTStartObservation;

        /// <summary>
        /// Only ACTIVE and STORED produce text; any other state, including UNKNOWN, yields an empty
        /// string.
        /// </summary>
        public string ArgusXtText
        {
            get
            {
                switch (ArgusXtState)
                {
                    case ArgusXtState.ACTIVE:
                        return AppResources.ArgusXTOnlineActive;
                    case ArgusXtState.STORED:
                        return AppResources.ArgusXTOnlineUnclear;
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Any state other than ACTIVE or STORED gets a transparent colour, which matches the empty
        /// text of those states.
        /// </summary>
        public Color ArgusXtTextColor =>
            ArgusXtState switch
            {
                ArgusXtState.ACTIVE => Selviria.IoM.UIFramework.Colors.Green,
                ArgusXtState.STORED => Colors.Primary,
                _ => Color.Transparent
            };

        public ArgusXtTextItemViewModel(bool isArgusXtSupported)
        {
            Text = AppResources.ArgusXT;
            IsVisible = false;
            ArgusXtState = ArgusXtState.UNKNOWN;
            LeftIconSource = NamedResource.Icon("ic_argus_xt");
            IsLeftIconVisible = true;
          }
          
        /// <summary>
        /// Only ACTIVE and STORED assign an icon. The default branch hides the icon but leaves the
        /// previous image in place, so the visibility flag is what hides it.
        /// </summary>
        private void UpdateRightIcon()
        {
            switch (ArgusXtState)
            {
                case ArgusXtState.ACTIVE:
                    RightIconSource = NamedResource.Icon("ic_check");
                    IsRightIconVisible = true;
                    break;
                case ArgusXtState.STORED:
                    RightIconSource = NamedResource.Icon("ic_info");
                    IsRightIconVisible = true;
                    break;
                default:
                    IsRightIconVisible = false;
                    break;
            }
        }
    }
}
