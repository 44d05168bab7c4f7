/*
 * Immutable record that pairs a Multiplexer with a callback accepting a value of type T.
 */
using System;


namespace Selviria.IoM.ProductDatabase.Protocol
{
    sealed record ExpectedMessage<T>(Multiplexer Multiplexer,Action<T> Arrived);
}
