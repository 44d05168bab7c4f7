using Selviria.IoM.UIFramework.BLE.ConnectionEstablishment.Steps;
using Selviria.IoM.UIFramework.BLE.Resources;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.BLE.ConnectionEstablishment
{
    internal sealed class StepViewModelMapper : IStepViewModelMapper
    {
        /// <summary>
        /// Shared across all mappers, so icon instances compare equal between remaps and
        /// SetProperty does not raise a change for an unchanged state.
        /// </summary>
        private static readonly ImageSource ICON_CHECKMARK = Icon(Icons.CHECKED);
        private static readonly ImageSource ICON_ERROR = Icon(Icons.ERROR_TRIANGLE, Colors.Error);
        private static readonly ImageSource ICON_INFO = Icon(Icons.INFO);

        private static FontImageSource Icon(string glyph, Color? color = null)
        {
            FontImageSource icon = new()
            {
                Glyph = glyph,
                FontFamily = "UIFrameworkIcons",
                Color = color ?? Colors.Primary,
                Size = 24,
            };

            return icon;
        }

        private readonly ITextProvider textProvider;

        internal StepViewModelMapper() : this(new TextProvider()) { }

        /// <summary>
        /// Stores a view model per step in case the view model needed to be referenced again by another step.
        /// So it wouldn't be re-create each time to keep referencing the same instances.
        /// </summary>
        private readonly IDictionary<IStep, StepViewModel> map = new Dictionary<IStep, StepViewModel>();

        internal StepViewModelMapper(ITextProvider textProvider)
        {
            this.textProvider = textProvider;
        }

        private static ImageSource? MapIconSource(IStep step)
        {
            StepState state = step.State;

            // Arm order matters: the confirm-step arm must come before the generic Active arm, or
            // confirm steps would get a spinner instead of the info icon.
            ImageSource? icon = step switch
            {
                IConfirmStateStep when state == StepState.Active => ICON_INFO,
                // If a step is active we would normally display an icon, but here we want a progress ring
                _ when state == StepState.Active => null,
                _ when state == StepState.Successful => ICON_CHECKMARK,
                _ when state == StepState.Failed => ICON_ERROR,
                _ => null
            };

            return icon;
        }

        /// <summary>
        /// Map the give step into an <see cref="ImageSource"/> if the step requires one to be displayed.
        /// <para>Returns <c>null</c> otherwise.</para>
        /// </summary>
        private static ImageSource? MapImageSource(IStep step) => step switch
        {
            _ => null
        };

        /// <summary>
        /// Create view model only for steps having their state being "meaningful".
        /// <para>
        ///     In a state machine, some states do not have any "meaning",
        ///     meaning some states fit the given scenario but are not targeting an end state,
        ///     like in a breadth-first search unweighted-graph scenario, the "initial" state
        ///     does not conduct to the end state (targeting either success or a failure).
        ///     The only way for it to do so is to consider it one of the node to test if it is an end node.
        ///     Exactly like in a breadth-first search, only the "explored" end nodes are relevant, not any intermadiate ones.
        /// </para>
        /// </summary>
        private StepViewModel MapStep(IStep step)
        {
            // Reuses the cached view model so StepViewModelCollection.Update can match items by
            // reference.
            StepViewModel viewModel = map.ContainsKey(step) ? map[step] : new StepViewModel();

            viewModel.IconSource = MapIconSource(step);
            viewModel.ImageSource = MapImageSource(step);
            // Busy only when Active and no icon, so an active confirm step, which shows ICON_INFO,
            // is never busy.
            viewModel.IsBusy = viewModel.IconSource is null && step.State == StepState.Active;
            viewModel.Message = textProvider.MessageForStep(step);
            viewModel.ButtonText = textProvider.StepButtonText(step);

            if (step is IStepUserInteractable interactable)
            {
                // Steps that are not interactable keep whatever command they already had; it is
                // never cleared here.
                viewModel.ButtonCommand = interactable.Available ? new Command(interactable.Notify) : null;
            }

            map[step] = viewModel;

            return viewModel;
        }

        /// <summary>
        /// Map a <paramref name="steps"/> collection into a collection of <see cref="StepViewModel"/>
        /// without any of the steps having a "meaningless" state.
        /// </summary>
        public IEnumerable<StepViewModel> Map(IEnumerable<IStep> steps) => steps
            .Where(step => step.State != StepState.Pending) // Exclude pending step as its state does not have any meaning
            .Select(MapStep);
    }
}
