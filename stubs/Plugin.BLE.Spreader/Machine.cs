// Stands in for the spreader's machine controller (a device): its side of the product database, two databases,
// the first one absent, the second with 20 product slots.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Selviria.IoM.ProductDatabase.Participants;
using Selviria.IoM.ProductDatabase.Protocol;
using Selviria.IoM.ProductDatabase.Protocol.Messages;
using Selviria.IoM.ProductDatabase.Protocol.Routing;

namespace Plugin.BLE.Spreader
{
    /// <summary>
    /// Takes the products the app sets, activates the one the app activates and answers reads with what it holds.
    /// </summary>
    internal sealed class Machine : IMessageHandler, IInfoProvider<IClientInfo>
    {
        private readonly Dictionary<byte, List<(ushort Key, byte[] Value)>> products = new();
        private readonly BlockingCollection<Action> requests = new();
        private byte active = byte.MaxValue;

        /// <summary>The machine answers on a thread of its own, as a device does on its own processor: its replies wait
        /// for the link without holding the phone's threads.</summary>
        public Machine() => new Thread(() => { foreach (var request in requests.GetConsumingEnumerable()) request(); }) { IsBackground = true, Name = "Machine" }.Start();

        public IClientInfo ProvideInfo() => new ClientInfo(ClientStatus.READY_FOR_TRANSMISSION, new ActiveProductIds(byte.MaxValue, active));

        public bool Handle<T>(IMessageContext<T> context, Multiplexer multiplexer, T message)
        {
            void Reply<TMessage>(TMessage reply) where TMessage : struct, IProtocolMessage => context.Connection.Send(reply).Wait();
            void Ack(AcknowledgementCode code) => Reply(new MessageAcknowledgement(multiplexer, code));
            // Every request names its product (or database) in the byte after the multiplexer and a value's key in
            // the two after it, as the value message does.
            var request = context.Converter.ProtocolMessageFrom<MessageProductValue>(message);
            requests.Add(() => Answer(request));
            return true;

            void Answer(MessageProductValue request)
            {
                var id = request.ProductId;
                products.TryGetValue((byte)id, out var held);

                switch (multiplexer)
                {
                    case Multiplexer.GET_NUMBER_OF_DATABASES:
                        Reply(new MessageNumberOfDatabases(2));
                        break;
                    case Multiplexer.GET_DATABASE_INFORMATION when id.DatabaseId == 1:
                        Reply(new MessageDatabaseInformation(id, 20));
                        break;
                    case Multiplexer.GET_PRODUCT_INFORMATION when held != null:
                        Reply(new MessageProductInformation(id, (ushort)held.Count, (byte)id == active ? ProductStatus.ACTIVE : ProductStatus.INACTIVE));
                        break;
                    case Multiplexer.GET_ALL_PRODUCT_VALUES when held != null:
                        held.ForEach(p => Reply(new MessageProductValue(id, p.Key, p.Value)));
                        break;
                    case Multiplexer.GET_PRODUCT_VALUE when held != null && held.Exists(p => p.Key == request.Key):
                        Reply(new MessageProductValue(id, request.Key, held.First(p => p.Key == request.Key).Value));
                        break;
                    case Multiplexer.PRODUCT_VALUE:
                        // A value set again replaces the one held under its key.
                        held ??= products[(byte)id] = new();
                        held.RemoveAll(p => p.Key == request.Key);
                        held.Add((request.Key, request.Payload.ToArray()));
                        Ack(AcknowledgementCode.OK);
                        break;
                    case Multiplexer.SET_ACTIVE_PRODUCT_ID:
                        active = (byte)id;
                        Ack(AcknowledgementCode.OK);
                        break;
                    case Multiplexer.DELETE_PRODUCT:
                        Ack(AcknowledgementCode.DELETE_NOT_POSSIBLE_PRODUCT_IS_ACTIVE);
                        break;
                    default:
                        Ack(AcknowledgementCode.UNSPECIFIED);
                        break;
                }
            }
        }
    }
}
