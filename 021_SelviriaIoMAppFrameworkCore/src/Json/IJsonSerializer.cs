/*
 * Declares JSON serialization of a value to a string, into a stream, or to a byte array.
 */
namespace Selviria.IoM.AppFramework.Core.Json
{
    public interface IJsonSerializer
    {
        string Serialize<T>(T value);

        void SerializeTo<T>(T value, System.IO.Stream stream);

        byte[] SerializeToBytes<T>(T value);
    }
}
