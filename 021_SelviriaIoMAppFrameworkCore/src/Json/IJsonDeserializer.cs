/*
 * Declares JSON deserialization into T from a string, a stream, a byte array or read-only byte
 * memory, where every result may be null.
 */
using System.Diagnostics.CodeAnalysis;

namespace Selviria.IoM.AppFramework.Core.Json
{
    public interface IJsonDeserializer
    {
        [return: MaybeNull]
        T Deserialize<T>(string input);

        [return: MaybeNull]
        T Deserialize<T>(System.IO.Stream stream);

        [return: MaybeNull]
        T Deserialize<T>(byte[] input);

        [return: MaybeNull]
        T Deserialize<T>(System.ReadOnlyMemory<byte> input);
    }
}
