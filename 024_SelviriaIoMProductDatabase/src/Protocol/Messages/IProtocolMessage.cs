/*
 * Every protocol message exposes its multiplexer byte.
 */
namespace Selviria.IoM.ProductDatabase.Protocol.Messages {
	internal interface IProtocolMessage {
		Multiplexer Multiplexer { get; }
	}
}
