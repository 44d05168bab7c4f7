/*
 * Immutable record that pairs a Multiplexer with a message payload of type T.
 */
namespace Selviria.IoM.ProductDatabase.Protocol
{
    sealed record MultiplexedResponse<T>(Multiplexer Multiplexer, T Message);
}
