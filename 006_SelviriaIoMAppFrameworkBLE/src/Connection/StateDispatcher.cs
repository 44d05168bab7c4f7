using Selviria.IoM.AppFramework.Core.Logging;
using Microsoft.Extensions.Logging;
using System.Threading;
using System.Threading.Tasks;

namespace Selviria.IoM.AppFramework.BLE.Connection
{
    /// <summary>
    /// Messages the state, encapsulating the context of state changes and creates new ones
    /// using a custom delegate to <see cref="StateFactory"/>.
    /// </summary>
    internal class StateDispatcher : IStateDispatcher
    {
        private readonly IStateFactory factory;
        private readonly IConnectionReferenceRepository connectionReferenceRepository;
        private readonly ILogger<StateDispatcher> logger;
        private CancellationTokenSource? cancellationTokenSource = null;

        /// <param name="factory">Factory that'll be given any new <see cref="Message"/> for it to construct a new <see cref="IConnectionState"/>.</param>
        /// <param name="connectionReferenceRepository">All new and updated <see cref="IConnectionState"/> instances.</param>
        /// <param name="logger">Any generated log outputs will be <see cref="LoggerFactoryExtensions.CreateLogger{T}(ILoggerFactory, object)"/> requested from this <see cref="ILoggerFactory"/>.</param>
        public StateDispatcher(IStateFactory factory, IConnectionReferenceRepository connectionReferenceRepository, ILoggerFactory logger)
        {
            this.factory = factory;
            this.connectionReferenceRepository = connectionReferenceRepository;
            this.logger = logger.CreateLogger<StateDispatcher>(this);
        }

        /// <summary>
        /// Creates the state for the message and records it, activates it, and then records the
        /// state that activation returns. Observers see both the new state and the one that follows
        /// it.
        /// </summary>
        public async Task<IConnectionState> Dispatch(Message message, CancellationToken cancellationToken)
        {
            logger.LogTrace("Informed with message {message}", message.GetType().Name);
            // Each dispatch replaces the stored source without cancelling or disposing the one
            // before it.
            cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

            var state = factory.Create(message, this);
            logger.LogTrace("Inform called with {message}; nextState is {next}", message.GetType().Name, state.GetType().Name);

            // The state is recorded before Activate, so the repository shows it while activation
            // runs.
            connectionReferenceRepository.UpdateConnectionReference(message.Peripheral, state);
            state = await state.Activate(cancellationTokenSource.Token)
                               .ConfigureAwait(false);
            logger.LogTrace("Activate finished for message {message}; nextState is {next}", message.GetType().Name, state.GetType().Name);
            connectionReferenceRepository.UpdateConnectionReference(message.Peripheral, state);
            return state;
        }
    }
}
