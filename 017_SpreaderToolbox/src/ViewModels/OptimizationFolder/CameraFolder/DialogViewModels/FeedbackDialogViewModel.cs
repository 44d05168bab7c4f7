/*
 * Dialog view model that collects feedback on a camera recognition result. All five radio options
 * share one toggle handler, which looks up the tapped option's title among the reasons in
 * EasycheckFeedbackSources, stores the match in FeedbackReason and leaves exactly that radio
 * selected. Choosing the fifth reason also shows the custom text field. Closing runs
 * SendFeedbackAction with a string argument: "0" sends the Feedback with the chosen reason, "2"
 * stores a preference flag, and in every case the latest page is removed and the camera page is
 * opened.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Selviria.IoM.UIFramework.Commands;
using static Selviria.IoM.UIFramework.Services.OverlayService;
using Selviria.IoM.UIFramework.ViewModels;
using Selviria.IoM.UIFramework.ViewModels.CheckboxAndRadio;
using Selviria.IoM.UIFramework.ViewModels.Overlays;
using CommunityToolkit.Mvvm.Input;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.DependencyServices;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.Enum;
using SpreaderToolbox.Models.Intern.EasyCheckModels;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Sources;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SpreaderToolbox.ViewModels.OptimizationFolder.CameraFolder.DialogViewModels
{
    public class FeedbackDialogViewModel : ObservableObject, IOverlayViewModel
    {
        private readonly IEasycheckFeedbackService _easycheckFeedbackService;
        private readonly INavigationStackService _navigationStackService;
        private readonly Feedback _feedback;

        private bool _customTextVisible;
        private EasycheckFeedbackReason _feedbackReason;

        private const string NO_REASON = "no_reason";
        /// <summary>
        /// Fallback reason, used when nothing was selected or the custom text field has no text.
        /// </summary>
        private const string CUSTOM_REASON = "custom";

        /// <summary>
        /// Holds the user's own wording, which becomes the reason when the custom option is chosen.
        /// </summary>
        public TextFieldViewModel CustomTextViewModel { get; } = new TextFieldViewModel(null, null, AppResources.EasycheckCustomFeedback, null, null, false, Keyboard.Text, ReturnType.Done);

        public FeedbackDialogViewModel(IEasycheckFeedbackService easycheckFeedbackService, INavigationStackService navigationStackService, Feedback feedback)
        {
            _easycheckFeedbackService = easycheckFeedbackService;
            _navigationStackService = navigationStackService;
            _feedback = feedback;

            CustomTextVisible = false;

            // Each radio uses the same handler, which identifies the option by its Title. Each
            // title must therefore equal the TranslatedValue of a reason in
            // EasycheckFeedbackSources.
            CheckBoxViewModelLesser = new RadioViewModel(AppResources.EasycheckFeedbackReasonOne)
            {
                ToggleChangedCommand = new RelayCommand<IRadioViewModel>(OnRadioToggleChanged),
            };

            CheckBoxViewModelMore = new RadioViewModel(AppResources.EasycheckFeedbackReasonTwo)
            {
                ToggleChangedCommand = new RelayCommand<IRadioViewModel>(OnRadioToggleChanged),
            };

            CheckBoxViewModelFalse = new RadioViewModel(AppResources.EasycheckFeedbackReasonThree)
            {
                ToggleChangedCommand = new RelayCommand<IRadioViewModel>(OnRadioToggleChanged),
            };

            CheckBoxViewModelBlurry = new RadioViewModel(AppResources.EasycheckFeedbackReasonFour)
            {
                ToggleChangedCommand = new RelayCommand<IRadioViewModel>(OnRadioToggleChanged),
            };

            CheckBoxViewModelCustom = new RadioViewModel(AppResources.EasycheckFeedbackReasonFive)
            {
                ToggleChangedCommand = new RelayCommand<IRadioViewModel>(OnRadioToggleChanged),
            };
        }

        public bool CustomTextVisible
        {
            get => _customTextVisible;
            set => SetProperty(ref _customTextVisible, value);
        }

        public IRadioViewModel CheckBoxViewModelLesser { get; }
        public IRadioViewModel CheckBoxViewModelMore { get; }
        public IRadioViewModel CheckBoxViewModelFalse { get; }
        public IRadioViewModel CheckBoxViewModelBlurry { get; }
        public IRadioViewModel CheckBoxViewModelCustom { get; }

        /// <summary>
        /// Shown as a dialog that cannot be dismissed by tapping outside it, so the user has to use
        /// the close command.
        /// </summary>
        public OverlayType OverlayType => OverlayType.DIALOG;

        public bool UseClickOutsideToClose => false;

        public EasycheckFeedbackReason FeedbackReason
        {
            get => _feedbackReason;
            set
            {
                // Custom-field visibility is decided by comparing the localized text with the
                // fifth reason's resource string, not by comparing the enum key.
                SetProperty(ref _feedbackReason, value);

                if (_feedbackReason.TranslatedValue.Equals(AppResources.EasycheckFeedbackReasonFive))
                {
                    CustomTextVisible = true;
                    return;
                }

                CustomTextVisible = false;
            }
        }

        /// <summary>
        /// A new command is built on each read. DO_NOT_CLOSE leaves the overlay to the action,
        /// which leaves the dialog by navigating away.
        /// </summary>
        public OverlayCommand CloseCommand =>
            new OverlayCommand(SendFeedbackAction, closeType: OverlayCloseType.DO_NOT_CLOSE);

        public Func<object, Task> SendFeedbackAction => new Func<object, Task>(async (input) =>
        {
            // The argument is expected to be a numeric string. A non-string or non-numeric value
            // skips SetFeedbackReason, but navigation still happens.
            if (int.TryParse(input as string, out int result))
            {
                SetFeedbackReason(result);
            }

            // Drops the current page before opening "CameraBasePage", so the dialog's page does
            // not stay on the stack.
            _navigationStackService.DeleteLatestPage();
            await _navigationStackService.NavigateTo("CameraBasePage");
        });

        public void SetFeedbackReason(int state)
        {
            switch (state)
            {
                // Sends the feedback. A custom choice sends the typed text, or "custom" if the
                // text is null. Any other choice sends the enum key's name, e.g. LowRecognition
                // gives "LowRecognition". No selection at all gives "custom".
                case 0:
                    if (FeedbackReason != null && FeedbackReason.Key == EasycheckFeedback.CustomRecognition)
                    {
                        _feedback.Reason = CustomTextViewModel.Text ?? CUSTOM_REASON;
                    }
                    else
                    {
                        _feedback.Reason = FeedbackReason?.Key.ToString() ?? CUSTOM_REASON;
                    }

                    _easycheckFeedbackService.SendFeedback(_feedback);
                    break;
                // Stores the flag under "PREF_KEYS_DONT_SEND_FEEDBACK" and sends nothing. Other
                // values, such as 1, do nothing here.
                case 2:
                    Preferences.Set("PREF_KEYS_DONT_SEND_FEEDBACK", true);
                    break;
            }
        }

        private void OnRadioToggleChanged(IRadioViewModel item)
        {
            // Resolves the tapped radio to its reason by matching its title against each reason's
            // translated text.
            FeedbackReason = EasycheckFeedbackSources.EasycheckFeedbackReasons.FirstOrDefault(x => x.TranslatedValue.Equals(item.Title));

            // Only the radio matching the resolved key stays selected, so the five radios act as a
            // single-choice group. Any other key clears all five.
            switch (FeedbackReason.Key) 
            {
                case EasycheckFeedback.LowRecognition:
                    SetSelectionState(new bool[] { true, false, false, false, false });
                    break;

                case EasycheckFeedback.HighRecognition:
                    SetSelectionState(new bool[] { false, true, false, false, false });
                    break;

                case EasycheckFeedback.WrongRecognition:
                    SetSelectionState(new bool[] { false, false, true, false, false });
                    break;

                case EasycheckFeedback.BlurryRecognition:
                    SetSelectionState(new bool[] { false, false, false, true, false });
                    break;
                case EasycheckFeedback.CustomRecognition:
                    SetSelectionState(new bool[] { false, false, false, false, true });
                    break;
                default:
                    SetSelectionState(new bool[] { false, false, false, false, false });
                    break;
            }
        }

        /// <summary>
        /// The states array needs at least five entries, in the order Lesser, More, False, Blurry,
        /// Custom, matching the radios' order in the constructor.
        /// </summary>
        private void SetSelectionState(bool[] states)
        {
            CheckBoxViewModelLesser.IsSelected = states[0];
            CheckBoxViewModelMore.IsSelected = states[1];
            CheckBoxViewModelFalse.IsSelected = states[2];
            CheckBoxViewModelBlurry.IsSelected = states[3];
            CheckBoxViewModelCustom.IsSelected = states[4];
        }
    }
}
