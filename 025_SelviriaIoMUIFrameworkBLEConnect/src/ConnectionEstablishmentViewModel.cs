using System;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Selviria.IoM.AppFramework.BLE;
using Selviria.IoM.AppFramework.BLE.Permissions;
using Xamarin.Essentials.Implementation;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.BLE.ConnectionEstablishment
{
    /// <summary>
    /// Shows the steps of a connection attempt: the steps reached, the next button of the furthest
    /// step and the connection icons. The framework services come from the app's dependency resolver.
    /// </summary>
    internal sealed class ConnectionEstablishmentViewModel : ObservableObject, IDisposable
    {
        private readonly IMainThread mainThread;
        private readonly ITextProvider textProvider = new TextProvider();
        private readonly IStepViewModelMapper mapper = new StepViewModelMapper();
        private IStepCollection? steps;
        /// <summary>
        /// These initial bindings are shown until the first step reports a state.
        /// </summary>
        private NextButtonLabelBinding next = new(TaskScheduler.Default);
        private ConnectionIconStateBinding iconState = new();
        private IConnectionState centerState = ConnectionState.None;

        /// <summary>
        /// The Xamarin.Essentials main thread serves the app. The internal constructor accepts any
        /// IMainThread.
        /// </summary>
        public ConnectionEstablishmentViewModel() : this(new MainThreadImplementation())
        {
        }

        internal ConnectionEstablishmentViewModel(IMainThread mainThread)
        {
            this.mainThread = mainThread;
            VisibleSteps = new StepViewModelCollection(mainThread);
        }

        public StepViewModelCollection VisibleSteps { get; }

        public NextButtonLabelBinding Next
        {
            get => next;
            private set => SetProperty(ref next, value);
        }

        public ConnectionIconStateBinding IconState
        {
            get => iconState;
            private set => SetProperty(ref iconState, value);
        }

        public IConnectionState CenterState
        {
            get => centerState;
            private set => SetProperty(ref centerState, value);
        }

        public void Start(IConnectionEstablishmentDelegate callback, CancellationToken cancellationToken)
        {
            Context context = new();
            // The context is started with the callback before the steps are created from it.
            context.Start(callback);
            IStepFactory factory = new PlatformAwareStepFactory(
                Device.PlatformServices,
                DependencyService.Resolve<IBleFramework>(),
                DependencyService.Resolve<IBluetoothPermissionService>(),
                DependencyService.Resolve<ILoggerFactory>() ?? NullLoggerFactory.Instance);
            Start(factory.Create(context), cancellationToken);
        }

        internal void Start(IStepCollection collection, CancellationToken cancellationToken)
        {
            // Disposing first unsubscribes from and disposes any earlier collection. After a
            // restart, only one collection drives the view.
            Dispose();
            steps = collection;
            steps.StateChanged += OnStateChanged;
            // The activation is not awaited. Progress arrives only through StateChanged.
            _ = steps.ActivateNext(cancellationToken);
        }

        private void OnStateChanged(object? sender, StepStateChangedEventArgs args)
        {
            // The sender is taken to be the step collection that raised the event.
            IStepCollection collection = (IStepCollection)sender!;
            // The visible steps are updated on the raising thread. Only the properties below go
            // through the main thread.
            VisibleSteps.Update(mapper.Map(collection));
            mainThread.BeginInvokeOnMainThread(() =>
            {
                // The current step is read when the dispatched action runs, which can be later
                // than the event that queued it.
                IStep current = collection.CurrentStep;
                Next = new NextButtonLabelBinding(current, textProvider.NextButtonLabel(current), TaskScheduler.Default);
                IconState = new ConnectionIconStateBinding(current);
                // Success takes precedence. A failed current step shows an error only while the
                // collection is not successful.
                CenterState = collection.IsSuccessful ? ConnectionState.Success
                    : current.State == StepState.Failed ? ConnectionState.Error
                    : ConnectionState.None;
            });
        }

        public void Dispose()
        {
            // A second Dispose finds no steps and does nothing.
            if (steps != null)
            {
                steps.StateChanged -= OnStateChanged;
                steps.Dispose();
                steps = null;
            }
        }
    }
}
