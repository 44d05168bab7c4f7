/*
 * Provides the shared step frame for the machine profile pages: a step indicator, a back arrow and
 * a Next button, each wired to an async command. Subclasses decide when Next is enabled and return
 * a navigation route from HandleNextButtonClicked; an empty or whitespace route keeps the user on
 * the page. Back first updates the state machine through HandleBackButtonClicked and then
 * navigates back.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.ViewModels;
using CommunityToolkit.Mvvm.Input;
using Prism.Services;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.Resx;
using SpreaderToolbox.Services.MachineProfileCreation;
using Xamarin.Forms;

namespace SpreaderToolbox.ViewModels.MachineProfileFolder
{
    public abstract class MachineProfileWithStepperViewModel : BaseViewModel
    {
        public abstract bool IsNextButtonEnabled { get; }

        protected abstract Task<string> HandleNextButtonClicked();
        protected ICurrentMachineProfileStateMachine CurrentMachineProfileStateMachine { get; }

        public IStepIndicatorViewModel StepperModel { get; }
        public virtual string NextButtonText => AppResources.NextButton;
        public ImageSource LeftImageSource => Icons.ARROW_LEFT.ToIconFont();
        public string PageTitle => AppResources.MachineProfilePageTitle;
        public ICommand NextButtonCommand { get; }
        public ICommand LeftImageCommand { get; }

        protected MachineProfileWithStepperViewModel(
            string stepDescription, 
            ICurrentMachineProfileStateMachine currentMachineProfileStateMachine,
            IPageDialogService pageDialogService,
            INavigationStackService navigationStackService,
            IReportService reportService
            ) : base(pageDialogService, navigationStackService, reportService)
        {
            CurrentMachineProfileStateMachine = currentMachineProfileStateMachine;

            // Each page builds its indicator from the shared state machine, labelled with its own
            // step description, and a dot tap is routed to StepperDotTapped.
            StepperModel = currentMachineProfileStateMachine.CreateStepIndicatorViewModel(stepDescription);
            StepperModel.ChangeCommand = new AsyncRelayCommand<int>(StepperDotTapped);

            NextButtonCommand = new AsyncRelayCommand(OnNextButtonClicked);
            LeftImageCommand = new AsyncRelayCommand(OnBackButtonClicked);
        }

        protected virtual Task HandleBackButtonClicked()
        {
            CurrentMachineProfileStateMachine.PreviousStep();

            return Task.CompletedTask;
        }

        private async Task OnBackButtonClicked()
        {
            // The state machine is moved back before the page is popped.
            await HandleBackButtonClicked().ConfigureAwait(false);
            await NavigateBack();
        }

        private async Task OnNextButtonClicked()
        {
            var navigationRoute = await HandleNextButtonClicked().ConfigureAwait(false);

            if (!string.IsNullOrWhiteSpace(navigationRoute))
            {
                // A null, empty or whitespace route means the subclass chose to stay, for example
                // after showing an alert.
                await NavigateTo(navigationRoute, parameters);
            }
        }

        protected async Task StepperDotTapped(int step)
        {
            // Only the current dot or earlier dots act. With ActualStep 3, tapping dot 2 calls
            // ResetToStep(1) and navigates to the returned route, while tapping dot 4 does
            // nothing.
            if (step > StepperModel.ActualStep)
            {
                return;
            }

            var navigationRoute = CurrentMachineProfileStateMachine.ResetToStep(step - 1);

            await NavigateTo(navigationRoute);
        }
    }
}
