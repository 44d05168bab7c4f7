using Selviria.IoM.ProductDatabase.Participants;
using Selviria.IoM.ProductDatabase.Protocol.Messages;

namespace Selviria.IoM.ProductDatabase.Protocol.Routing
{
    /// <summary>
    /// The client's side: the server's status updates the participant info, and every other message
    /// is a request for the client's request handler.
    /// </summary>
    internal sealed class ClientMessageRouter : MessageRouter
    {
        private readonly IMessageHandler requestHandler;

        public ClientMessageRouter(IParticipantInfoService participantInfoService, IMessageHandler requestHandler)
            : base(participantInfoService)
        {
            this.requestHandler = requestHandler;
        }

        protected override bool HandleOwn<T>(IMessageContext<T> context, Multiplexer multiplexer, T message)
        {
            if (multiplexer == Multiplexer.STATUS_SERVER)
            {
                ParticipantInfoService.Update(context.Converter.ProtocolMessageFrom<MessageStatusServer>(message).ToInfo());
                return true;
            }

            return requestHandler.Handle(context, multiplexer, message);
        }
    }
}
