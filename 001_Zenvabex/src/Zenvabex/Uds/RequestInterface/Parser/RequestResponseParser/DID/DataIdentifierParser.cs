/*
 * Routes data identifiers to a byte-level parser by their 16-bit DID. The constructor builds a
 * table that maps each registered DID to its own parser. Parse uses that table first and hands
 * every other DID to the ConfigurationParameterParser, so it never fails for lack of a match.
 * GetData also checks the table first and falls back to raw configuration bytes only for a
 * ConfigurationParameter.
 */
using Zenvabex.API.Logging;
using Zenvabex.API.Uds.DID;
using Zenvabex.Exceptions;
using Zenvabex.Properties;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Zenvabex.Uds.RequestInterface.Parser.RequestResponseParser.DID
{
    public class DataIdentifierParser : IDataIdentifierParser
    {
        IManufacturerDataIdentifierParser configurationParameterParser;
        /// <summary>
        /// Filled only in the constructor and keyed by DID value.
        /// </summary>
        Dictionary<ushort, IProtocolDefinedDidParser> parsers;

        [ExcludeFromCodeCoverage]
        public DataIdentifierParser(ILogger logger)
        {
            configurationParameterParser = new ConfigurationParameterParser();
            parsers = new Dictionary<ushort, IProtocolDefinedDidParser>()
            {
                { (ushort)DidF100.DATA_IDENTIFIER, new DidF100Parser()},
                { (ushort)DidF180.DATA_IDENTIFIER, new DidF180Parser(logger) },
                { (ushort)DidF181.DATA_IDENTIFIER, new DidF181Parser() },
                { (ushort)DidF1B0.DATA_IDENTIFIER, new DidF1B0Parser() },
                { (ushort)DidF1B1.DATA_IDENTIFIER, new DidF1B1Parser() },
                { (ushort)DidF1B2.DATA_IDENTIFIER, new DidF1B2Parser() },
                { (ushort)DidF15A.DATA_IDENTIFIER, new DidF15AParser() },
                { (ushort)DidF186.DATA_IDENTIFIER, new DidF186Parser()},
            };
        }

        /// <summary>
        /// The DID lookup comes before the type check, so a ConfigurationParameter whose DID is
        /// registered is serialized by that DID's own parser, not as raw bytes.
        /// </summary>
        public byte[] GetData(IDiagnosticIdentifier dataObject)
        {
            //call implemented spec compliant did parser
            if (parsers.TryGetValue(dataObject.DID, out var parser))
                return parser.GetData(dataObject);

            //call configuration parameter parser
            if (dataObject is ConfigurationParameter)
                return configurationParameterParser.GetData(dataObject);

            // Reached only for an object whose DID is unregistered and which is not a
            // ConfigurationParameter; the exception carries the object's runtime type.
            throw new ZenvabexParseException(Resource.ErrorUnknownTypeToParse, nameof(Resource.ErrorUnknownTypeToParse), new List<object> { dataObject.GetType() });
        }

        public IDiagnosticIdentifier Parse(byte[] data, ushort did)
        {
            //call implemented spec compliant did parser
            if (parsers.TryGetValue(did, out var parser))
            {
                return parser.Parse(data);
            }

            //call device configuration parser
            return configurationParameterParser.Parse(data, did);
        }
    }
}
