/*
 * Moves bytes between an array and a ConfigurationParameter without changing them: Parse wraps the
 * given bytes under the supplied DID, and GetData returns the stored Values as an array.
 */
using Zenvabex.API.Uds.DID;
using Zenvabex.Properties;
using System;

namespace Zenvabex.Uds.RequestInterface.Parser.RequestResponseParser.DID
{
    public class ConfigurationParameterParser : IManufacturerDataIdentifierParser
    {
        public byte[] GetData(IDiagnosticIdentifier dataObject)
        {
            if (dataObject is ConfigurationParameter configParameter)
            {
                return configParameter.Values.ToArray();
            }

            // Any other identifier type is rejected rather than serialized.
            throw new ArgumentException(string.Format(Resource.ErrorDataHasNotTheType, nameof(ConfigurationParameter)));
        }

        public IDiagnosticIdentifier Parse(byte[] data, ushort did)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            // There is no length or content check, so an empty array gives a parameter with no
            // values.
            var obj = new ConfigurationParameter(did);
            obj.Values.AddRange(data);
            return obj;
        }
    }
}
