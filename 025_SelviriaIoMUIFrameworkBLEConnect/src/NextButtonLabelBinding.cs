/*
 * Holds the binding data for a step's next button. The button is shown and tappable only when the
 * step implements IGlobalUserInteractable and reports Available, and a tap runs the step's Notify
 * on the supplied task scheduler.
 */
using System.Threading.Tasks;
using System.Windows.Input;

namespace Selviria.IoM.UIFramework.BLE.ConnectionEstablishment
{
    internal sealed class NextButtonLabelBinding
    {
        private readonly TaskScheduler scheduler;
        private readonly IGlobalUserInteractable interactable;

        public bool IsVisible { get; }
        public string Label { get; }
        public ICommand TapCommand { get; }

        public NextButtonLabelBinding(TaskScheduler scheduler)
        {
            this.scheduler = scheduler;
            this.Label = string.Empty;
            this.IsVisible = false;
            // The default is a hidden, empty-labelled button whose command can never execute. The
            // other constructor keeps this default when the step has no available interaction.
            this.TapCommand = new Xamarin.Forms.Command( () => { }, () => false);
        }

        public NextButtonLabelBinding(IStep step, string label, TaskScheduler scheduler) : 
            this(scheduler)
        {
            if (step is IGlobalUserInteractable interactable)
            {
                if (!interactable.Available)
                {
                    return;
                }
                this.interactable = interactable;
                this.Label = label;
                this.IsVisible = true;
                this.TapCommand = new Xamarin.Forms.Command(OnTap);
            }
        }

        private void OnTap()
        {
            if (this.interactable != null)
            {
                // Notify is queued as a task on the scheduler given at construction instead of
                // running inline in the tap handler. The interactable is passed as the task state,
                // and default means no cancellation token.
                Task.Factory.StartNew(state => ((IGlobalUserInteractable) state).Notify(), this.interactable,
                    default, TaskCreationOptions.None,
                    this.scheduler);
            }
        }
    }
}
