using Selviria.IoM.ProductDatabase.Participants;
using Selviria.IoM.ProductDatabase.Protocol.Messages;

namespace Selviria.IoM.ProductDatabase.Protocol.Routing
{
    /// <summary>
    /// The server's side: the client's status updates the participant info, and the client's answers
    /// complete the oldest request waiting for one. An acknowledgement other than OK fails that
    /// request with a <see cref="RejectException"/>.
    /// </summary>
    internal sealed class ServerMessageRouter : MessageRouter
    {
        public ServerMessageRouter(IParticipantInfoService participantInfoService)
            : base(participantInfoService)
        {
        }

        protected override bool HandleOwn<T>(IMessageContext<T> context, Multiplexer multiplexer, T message)
        {
            switch (multiplexer)
            {
                case Multiplexer.STATUS_CLIENT:
                    ParticipantInfoService.Update(context.Converter.ProtocolMessageFrom<MessageStatusClient>(message).ToInfo());
                    return true;

                case Multiplexer.ACKNOWLEDGEMENT:
                    var acknowledgement = context.Converter.ProtocolMessageFrom<MessageAcknowledgement>(message);
                    return acknowledgement.Response == AcknowledgementCode.OK
                        ? context.Responses.TryCompleteNext(new MultiplexedResponse<T>(multiplexer, message))
                        : context.Responses.TryFailNext(new RejectException(acknowledgement.Response));

                case Multiplexer.NUMBER_OF_DATABASES:
                case Multiplexer.DATABASE_INFORMATION:
                case Multiplexer.PRODUCT_INFORMATION:
                case Multiplexer.PRODUCT_VALUE:
                    return context.Responses.TryCompleteNext(new MultiplexedResponse<T>(multiplexer, message));

                default:
                    return false;
            }
        }
    }
}
