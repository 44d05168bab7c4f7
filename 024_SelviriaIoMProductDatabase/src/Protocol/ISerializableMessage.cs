/*
 * A message that knows its byte length and can write itself.
 */
using Selviria.IoM.ProductDatabase.Protocol.Messages;
using Szechuan.Memory;

namespace Selviria.IoM.ProductDatabase.Protocol {
	internal interface ISerializableMessage : IProtocolMessage {
		int Length { get; }

		void SerializeTo(IByteWriter output);
	}
}
