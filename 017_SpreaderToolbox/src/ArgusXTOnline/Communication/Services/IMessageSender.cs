using System.Collections.Generic;
using System.Threading.Tasks;
using SpreaderToolbox.ArgusXTOnline.Communication.Models;

namespace SpreaderToolbox.ArgusXTOnline.Communication.Services
{
    public interface IMessageSender
    {
        /// <summary>
        /// False when the message was not sent.
        /// </summary>
        Task<bool> Send(IMessage message);
    }

    /// <summary>
    /// Asked once per cycle of CyclicSenderService for the messages to send in it.
    /// </summary>
    public interface ICyclicMessageProvider
    {
        IEnumerable<IMessage> CreateMessages();
    }

    /// <summary>
    /// Queues messages that go out once, with the next cycle.
    /// </summary>
    public interface IDebugMessageService : ICyclicMessageProvider
    {
        void Enqueue(IDebugMessage message);
    }
}
