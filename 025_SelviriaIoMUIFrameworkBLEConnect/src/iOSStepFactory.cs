/*
 * Builds the iOS connection flow. Each call creates a new collection, one activator bound to that
 * collection, and new step instances, so separate flows share no step objects. Steps that move the
 * flow get the activator, and steps that read or fill in the selected peripheral get the context.
 */
using Selviria.IoM.AppFramework.BLE;
using Selviria.IoM.UIFramework.BLE.ConnectionEstablishment.Steps;
using Microsoft.Extensions.Logging;

namespace Selviria.IoM.UIFramework.BLE.ConnectionEstablishment
{
    internal sealed class iOSStepFactory : IStepFactory
    {
        private readonly IBleFramework framework;
        private readonly ILoggerFactory loggerFactory;

        public iOSStepFactory(IBleFramework framework, ILoggerFactory loggerFactory)
        {
            this.framework = framework;
            this.loggerFactory = loggerFactory;
        }

        public IStepCollection Create(Context context)
        {
            IStepCollection collection = new StepCollection();
            // The activator wraps the same collection the steps are added to, so a step can only
            // reset to and activate steps of this flow.
            IStepActivator stepActivator = new StepActivator(collection);
            // Steps are added in a fixed order: location check, range confirmation, Bluetooth
            // check, coupling mode, peripheral selection and display, connection, and summary.
            collection.Add(new LocationServiceActiveCheckStep(stepActivator, this.framework, this.loggerFactory));
            collection.Add(new ConfirmInMachineRangeStep(this.loggerFactory));
            collection.Add(new BluetoothActiveCheckStep(stepActivator, this.framework, this.loggerFactory));
            collection.Add(new ConfirmCouplingModeEnabledStep(context, this.loggerFactory));
            collection.Add(new SelectPeripheralStep(context, stepActivator, this.framework, this.loggerFactory));
            collection.Add(new DisplaySelectedPeripheralStep(context, this.loggerFactory));
            collection.Add(new AdvertisementUpdatingConnectStep(context, stepActivator, this.framework, this.loggerFactory));
            collection.Add(new SummaryStep(context, stepActivator, this.loggerFactory));
            return collection;
        }
    }
}
