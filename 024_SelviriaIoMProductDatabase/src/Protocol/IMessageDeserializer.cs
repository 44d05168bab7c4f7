/*
 * Reads a typed message value from a byte reader.
 */
using Szechuan.Memory;

namespace Selviria.IoM.ProductDatabase.Protocol {
	internal interface IMessageDeserializer<out T> where T : struct {
		T DeserializeFrom(IByteReader input);
	}
}
