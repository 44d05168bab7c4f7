/*
 * Common contract for hub messages; each carries the object that sent it.
 */
namespace Selviria.IoM.Messaging
{
    public interface IMessage
    {
        object Sender { get; }
    }
}
