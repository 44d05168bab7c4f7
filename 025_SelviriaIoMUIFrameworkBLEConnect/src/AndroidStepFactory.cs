/*
 * Builds the Android list of steps for establishing a Bluetooth connection for a given Context.
 * Create fills a new StepCollection and gives the same StepActivator, bound to that collection, to
 * each step that takes one, along with the shared framework and logger factory. The first step
 * depends on whether the permission service says the platform must ask for permission. The
 * remaining steps follow in a fixed order that ends with the summary.
 */
using Selviria.IoM.AppFramework.BLE;
using Selviria.IoM.AppFramework.BLE.Permissions;
using Selviria.IoM.UIFramework.BLE.ConnectionEstablishment.Steps;
using Microsoft.Extensions.Logging;

namespace Selviria.IoM.UIFramework.BLE.ConnectionEstablishment;

/// <summary>
/// <see cref="IStepFactory"/> for Android
/// </summary>
internal sealed class AndroidStepFactory : IStepFactory
{
    private readonly IBleFramework framework;
    private readonly IBluetoothPermissionService bluetoothPermissionService;
    private readonly ILoggerFactory loggerFactory;

    /// <param name="framework">BLE Framework</param>
    /// <param name="bluetoothPermissionService">Service for managing bluetooth permissions</param>
    /// <param name="loggerFactory">For creating Loggers for the respective Steps that are returned with the step collection of this factory</param>
    public AndroidStepFactory(IBleFramework framework, IBluetoothPermissionService bluetoothPermissionService, ILoggerFactory loggerFactory)
    {
        this.framework = framework;
        this.bluetoothPermissionService = bluetoothPermissionService;
        this.loggerFactory = loggerFactory;
    }

    /// <inheritdoc/>
    public IStepCollection Create(Context context)
    {
        var steps = new StepCollection();
        // The activator wraps the collection still being filled, so the steps that receive it work
        // on this same set of steps.
        StepActivator stepActivator = new(steps);

        // Only one of these two steps is added, and it always comes first.
        if (bluetoothPermissionService.PlatformNeedsToAskForPermission)
            steps.Add(new BluetoothPermissionStep(stepActivator, framework, bluetoothPermissionService, loggerFactory));
        else
            steps.Add(new LocationServiceActiveCheckStep(stepActivator, framework, loggerFactory));

        steps.Add(new ConfirmInMachineRangeStep(loggerFactory));
        steps.Add(new BluetoothActiveCheckStep(stepActivator, framework, loggerFactory));
        steps.Add(new ConfirmCouplingModeEnabledStep(context, loggerFactory));
        // The same Context instance is passed to every step that takes one.
        steps.Add(new SelectPeripheralStep(context, stepActivator, framework, loggerFactory));
        steps.Add(new DisplaySelectedPeripheralStep(context, loggerFactory));
        steps.Add(new CompanionDevicePairingAwareConnectStep(context, stepActivator, framework, loggerFactory));
        steps.Add(new SummaryStep(context, stepActivator, loggerFactory));

        // Each call builds a new collection, and no state is kept in fields between calls.
        return steps;
    }
}
