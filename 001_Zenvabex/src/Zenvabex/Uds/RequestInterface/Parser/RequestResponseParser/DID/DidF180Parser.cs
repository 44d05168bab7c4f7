using Zenvabex.API.Logging;
using Zenvabex.API.Uds.DID;
using Zenvabex.Exceptions;
using Zenvabex.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace Zenvabex.Uds.RequestInterface.Parser.RequestResponseParser.DID
{
    /// <summary>
    /// This parser parses the data specified by DID = 0xF180
    /// Alias: VehicleManufacturerECUSoftwareNumber
    /// </summary>
    public class DidF180Parser : IProtocolDefinedDidParser
    {
        private const string TAG = "DidF180Parser";
        private ILogger logger;

        [ExcludeFromCodeCoverage]
        public DidF180Parser(ILogger logger)
        {
            this.logger = logger;
        }

        public byte[] GetData(IDiagnosticIdentifier dataObject)
        {
            throw new NotImplementedException();
        }

        public IDiagnosticIdentifier Parse(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            // The raw bytes are logged as ASCII before parsing, so a bad record can still be seen
            // in the log.
            logger.Debug(TAG, "0xF180: " + Encoding.ASCII.GetString(data), LoggerType.SHORT);

            //We can reuse the parser for 0xF181, because data of 0xF180 also contains a list
            //with module ids, filenumber (pp) and a date
            var parser = new DidF181Parser();

            // The layout matches 0xF181, so only the module list is taken and the other fields of
            // that record are dropped.
            var didF181 = (DidF181)parser.Parse(data);

            var obj = new DidF180();
            obj.Modules.AddRange(didF181.Modules);
            return obj;
        }
    }
}
