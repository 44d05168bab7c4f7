/*
 * Abstract base that stores the sender given at construction.
 */
namespace Selviria.IoM.Messaging
{
    public abstract class Message : IMessage
    {
        protected Message(object sender)
        {
            Sender = sender;
        }

        public object Sender { get; }
    }
}
