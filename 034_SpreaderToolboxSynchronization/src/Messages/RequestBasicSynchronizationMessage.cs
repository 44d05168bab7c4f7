/*
 * Extension methods on IMessagePublisher that wrap each of three synchronization requests in its
 * own message type and publish it, returning the publish task. Every message passes sender,
 * mutable context and cancellation token to the SynchronizationMessage base. The machine profile
 * request also carries the profile id, so a handler can pick the message type to learn what to
 * synchronize.
 */
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.Messaging;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Synchronization.Messages
{
    public static class MessagePublisherExtensions
    {
        public static Task RequestBasicSynchronization(this IMessagePublisher publisher, object sender, IMutableContext context, CancellationToken cancellationToken = default)
        {
            // The token travels inside the message rather than to PublishAsync, so it is meant for
            // whoever handles the request, not for the publishing itself.
            return publisher.PublishAsync(new RequestBasicSynchronizationMessage(sender, context, cancellationToken));
        }
        public static Task RequestMachineProfileSynchronization(this IMessagePublisher publisher, object sender, IMutableContext context, string machineProfileId, CancellationToken cancellationToken = default)
        {
            return publisher.PublishAsync(new RequestMachineProfileSynchronizationMessage(sender, context, machineProfileId, cancellationToken));
        }
        public static Task RequestDailyCheckSynchronization(this IMessagePublisher publisher, object sender, IMutableContext context, CancellationToken cancellationToken = default)
        {
            return publisher.PublishAsync(new RequestDailyCheckSynchronizationMessage(sender, context, cancellationToken));
        }

    }

    /// <summary>
    /// Adds no data of its own; the message type alone tells a handler that basic synchronization
    /// was requested.
    /// </summary>
    public sealed class RequestBasicSynchronizationMessage : SynchronizationMessage
    {
        public RequestBasicSynchronizationMessage(object sender, IMutableContext context, CancellationToken cancellationToken = default) :
            base(sender, context, cancellationToken)
        {

        }
    }
    public sealed class RequestMachineProfileSynchronizationMessage : SynchronizationMessage
    {
        public string MachineProfileId { get; }

        public RequestMachineProfileSynchronizationMessage(object sender, IMutableContext context, string machineProfileId, CancellationToken cancellationToken = default) : base(sender, context, cancellationToken)
        {
            // Stored as given, with no check for null or empty.
            MachineProfileId = machineProfileId;
        }
    }

    public sealed class RequestDailyCheckSynchronizationMessage : SynchronizationMessage
    {
        public RequestDailyCheckSynchronizationMessage(object sender, IMutableContext context, CancellationToken cancellationToken = default) : base(sender, context, cancellationToken)
        {
        }
    }
}
