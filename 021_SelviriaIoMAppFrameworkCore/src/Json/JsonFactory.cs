using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace Selviria.IoM.AppFramework.Core.Json
{
    /// <summary>
    /// Hands out Newtonsoft.Json serializers. No name has settings of its own, so every name gets
    /// the default settings.
    /// </summary>
    public sealed class JsonFactory : IJsonFactory
    {
        /// <summary>
        /// One settings object is shared by every serializer the factory creates, so changing it
        /// would affect them all.
        /// </summary>
        private static readonly JsonSerializerSettings DefaultSettings = new();

        public IJsonSerializer CreateSerializer() => CreateSerializer(IJsonFactory.DEFAULT);

        /// <summary>
        /// The name is ignored.
        /// </summary>
        public IJsonSerializer CreateSerializer(string name) => new NewtonsoftJson(DefaultSettings);

        public IJsonDeserializer CreateDeserializer() => CreateDeserializer(IJsonFactory.DEFAULT);

        public IJsonDeserializer CreateDeserializer(string name) => new NewtonsoftJson(DefaultSettings);

        /// <summary>
        /// Text goes in and out as UTF-8.
        /// </summary>
        private sealed class NewtonsoftJson : IJsonSerializer, IJsonDeserializer
        {
            /// <summary>
            /// false means no byte-order mark is written.
            /// </summary>
            private static readonly Encoding Utf8 = new UTF8Encoding(false);
            private readonly JsonSerializer serializer;

            public NewtonsoftJson(JsonSerializerSettings settings) => serializer = JsonSerializer.Create(settings);

            public string Serialize<T>(T value)
            {
                using var writer = new StringWriter();
                serializer.Serialize(writer, value, typeof(T));
                return writer.ToString();
            }

            public void SerializeTo<T>(T value, Stream stream)
            {
                // leaveOpen keeps the caller's stream usable. Disposing the writer at the end of
                // the method flushes the JSON into the stream.
                using var writer = new StreamWriter(stream, Utf8, 1024, leaveOpen: true);
                serializer.Serialize(writer, value, typeof(T));
            }

            public byte[] SerializeToBytes<T>(T value) => Utf8.GetBytes(Serialize(value));

            public T Deserialize<T>(string input)
            {
                using var reader = new StringReader(input);
                return Deserialize<T>(reader);
            }

            public T Deserialize<T>(Stream stream)
            {
                // Because BOM detection is on, a leading BOM is skipped and a UTF-16 or UTF-32 BOM
                // overrides UTF-8.
                using var reader = new StreamReader(stream, Utf8, true, 1024, leaveOpen: true);
                return Deserialize<T>(reader);
            }

            /// <summary>
            /// Unlike the stream path, GetString keeps a leading BOM as the character U+FEFF.
            /// </summary>
            public T Deserialize<T>(byte[] input) => Deserialize<T>(Utf8.GetString(input));

            public T Deserialize<T>(ReadOnlyMemory<byte> input) => Deserialize<T>(Utf8.GetString(input.Span));

            private T Deserialize<T>(TextReader reader)
            {
                using var jsonReader = new JsonTextReader(reader);
                // A JSON null still yields default(T) despite the non-null return type.
                return serializer.Deserialize<T>(jsonReader)!;
            }
        }
    }
}
