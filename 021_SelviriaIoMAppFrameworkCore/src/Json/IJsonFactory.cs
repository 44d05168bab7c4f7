/*
 * Declares creation of JSON serializers and deserializers, either with no argument or by name, and
 * holds DEFAULT as a name constant.
 */
namespace Selviria.IoM.AppFramework.Core.Json
{
    public interface IJsonFactory
    {
        public const string DEFAULT = "IJsonFactoryDEFAULT";

        IJsonSerializer CreateSerializer();

        IJsonSerializer CreateSerializer(string name);

        IJsonDeserializer CreateDeserializer();

        IJsonDeserializer CreateDeserializer(string name);
    }
}
