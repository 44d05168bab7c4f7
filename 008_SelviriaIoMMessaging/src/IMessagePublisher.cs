/*
 * Publishes messages to subscribers in fire-and-forget or awaitable form, each either generic or
 * taking IMessage.
 */
using System.Threading.Tasks;

namespace Selviria.IoM.Messaging
{
    public interface IMessagePublisher
    {
        void      Publish(IMessage message);
        void      Publish<T>(T message) where T : IMessage;
        Task      PublishAsync(IMessage message);
        Task      PublishAsync<T>(T message) where T : IMessage;
    }
}
