/*
 * Lets steps ask for another step to run by forwarding to the collection's ResetToAndActivate,
 * either by step type or by instance. It keeps no state beyond that collection.
 */
namespace Selviria.IoM.UIFramework.BLE.ConnectionEstablishment
{
    internal sealed class StepActivator : IStepActivator
    {
        private readonly IStepCollection collection;

        public StepActivator(IStepCollection collection)
        {
            this.collection = collection;
        }

        public void RequestActivation<TStep>() where TStep : IStep
        {
            this.collection.ResetToAndActivate<TStep>();
        }

        public void RequestActivation(IStep step)
        {
            this.collection.ResetToAndActivate(step);
        }
    }
}
