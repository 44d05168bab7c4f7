/*
 * Tracks a segmented send. StartSending begins it and CtsReceived yields the next block, which
 * MessageBlockIsSend marks as sent. WaitForCompleteAsync awaits the final SendStatus.
 */
using Zenvabex.API.ISO15765overJ1939;
using Zenvabex.API.J1939;
using System;
using System.Threading.Tasks;

namespace Zenvabex.ISO15765overJ1939
{
    public interface IMultiPartMessageToSend : IMultiPartMessageBase, IDisposable
    {
        MessageBlockToSend CtsReceived(J1939Message msg);

        void MessageBlockIsSend(MessageBlockToSend blockToSend);

        void SetSendStatus(SendStatus sendStatus);

        J1939Message StartSending(J1939Message message);

        Task<SendStatus> WaitForCompleteAsync();

        void WaitReceived();
    }
}
