/*
 * Backs the notes page of the current machine profile. It loads the profile's description into an
 * editable text and tracks how many characters are left against a fixed limit. On leaving, it
 * saves the text as the description, stores the profile through the repository and sets it as the
 * current profile again.
 */
using Selviria.IoM.UIFramework.Extensions;
using CommunityToolkit.Mvvm.Input;
using Prism.Navigation;
using Prism.Services;
using System.Threading.Tasks;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Services.MachineProfileCreation;
using Xamarin.Forms;
using SpreaderToolbox.Core.Services;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;

namespace SpreaderToolbox.ViewModels.MachineProfileFolder
{
    public class EditNotePageViewModel : BaseViewModel
    {
        /// <summary>
        /// One limit drives both the characters-left count and MaximumAllowedCharactersCount, which
        /// exposes it to the view.
        /// </summary>
        private const int MAX_NOTE_CHARS_COUNT = 150;

        private readonly IMachineProfileRepository _machineProfileRepository;
        private readonly ICurrentMachineProfileStateMachine _currentMachineProfileStateMachine;

        private string noteText;
        private int charactersLeftCount;
        private MachineProfile profile;

        public ImageSource LeftImageSource
        {
            get
            {
                return Selviria.IoM.UIFramework.Icons.ARROW_LEFT.ToIconFont();
            }
        }

        public string PageTitle { get; set; }
        public string NoteText
        {
            get => noteText;
            set => SetProperty(ref noteText, value);
        }

        public int CharactersLeftCount
        {
            get => charactersLeftCount;
            set => SetProperty(ref charactersLeftCount, value);
        }

        public System.Windows.Input.ICommand LeftImageCommand { get; set; }
        public System.Windows.Input.ICommand NoteTextChangedCommand { get; set; }

        public int MaximumAllowedCharactersCount { get; set; }

        public EditNotePageViewModel(
            IPageDialogService pageDialogService,
            INavigationStackService navigationStackService,
            IMachineProfileRepository machineProfileRepository,
            IReportService reportService,
            ICurrentMachineProfileStateMachine currentMachineProfileStateMachine
        ) : base(
            pageDialogService,
            navigationStackService,
            reportService)
        {
            _machineProfileRepository = machineProfileRepository;
            _currentMachineProfileStateMachine = currentMachineProfileStateMachine;
            PageTitle = AppResources.Notes;
            LeftImageCommand = new AsyncRelayCommand(SaveAndNavigateBack);
            // The NoteText setter does not update the count, so the view must invoke this command
            // on text changes or the count falls behind.
            NoteTextChangedCommand = new RelayCommand(UpdateCharactersLeftCount);

            MaximumAllowedCharactersCount = MAX_NOTE_CHARS_COUNT;
            profile = currentMachineProfileStateMachine.GetCurrentProfile();
            // A null description becomes an empty string so that NoteText.Length is safe in
            // UpdateCharactersLeftCount.
            NoteText = profile.description ?? string.Empty;

            // Computed once here so the page opens with the correct count before any edit.
            UpdateCharactersLeftCount();
        }

        private void UpdateCharactersLeftCount()
        {
            // A 40-character note gives 150 - 40 = 110; nothing here trims longer text, so the
            // count can go negative.
            CharactersLeftCount = MAX_NOTE_CHARS_COUNT - NoteText.Length;
        }

        private async Task SaveAndNavigateBack()
        {
            // The text is saved even when unchanged; an empty note is stored as an empty string,
            // which the overview shows as an unfilled notes row.
            profile.description = NoteText;

            await _machineProfileRepository.UpdateProfile(profile);
            _currentMachineProfileStateMachine.SetProfile(profile);

            await NavigateBack();
        }

        /// <summary>
        /// The hardware back button saves exactly as the arrow does, so edits are never left
        /// unsaved by either way out.
        /// </summary>
        public override async void OnBackButtonPressed()
        {
            await SaveAndNavigateBack();
        }
    }
}
