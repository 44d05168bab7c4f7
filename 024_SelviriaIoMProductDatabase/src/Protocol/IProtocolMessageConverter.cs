/*
 * Serializes protocol messages to pooled buffers and back; the caller owns, and must dispose, the
 * returned IMemoryOwner.
 */
using System;
using System.Buffers;
using Selviria.IoM.ProductDatabase.Protocol.Messages;

namespace Selviria.IoM.ProductDatabase.Protocol {
	internal interface IProtocolMessageConverter {
		IMemoryOwner<byte> Serialize<T>(T value) where T : struct, IProtocolMessage;
		T Deserialize<T>(ReadOnlyMemory<byte> input) where T : struct, IProtocolMessage;
	}
}
