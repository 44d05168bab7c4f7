/*
 * Holds the ECU identification record under the fixed identifier 0xF100 as five text fields. The
 * fields start empty, and ToString prints them one per line. DID and Uid come from constants, so
 * every instance reports the same identifier and name.
 */
using System;
using System.Text;

namespace Zenvabex.API.Uds.DID
{
    public class DidF100 : IDiagnosticIdentifier
    {
        public const ushort DATA_IDENTIFIER = 0xF100;
        private const string UID = "ECUIdentificationInformation";

        public DidF100()
        {
            EcuPartNumber = string.Empty;
            EcuSerialNumber = string.Empty;
            EcuLocation = string.Empty;
            EcuType = string.Empty;
            EcuManufacturerName = string.Empty;
        }

        public ushort DID
        {
            get
            {
                return DATA_IDENTIFIER;
            }
        }

        public string EcuLocation { get; set; }

        public string EcuManufacturerName { get; set; }

        public string EcuPartNumber { get; set; }

        public string EcuSerialNumber { get; set; }

        public string EcuType { get; set; }

        public string Uid
        {
            get
            {
                return UID;
            }
            // Assignments to Uid are discarded, and the getter keeps returning the constant name.
            set
            { }
        }
        
        public override string ToString()
        {
            // An empty field still prints its label. For example, a blank part number gives the
            // line "Part number: ".
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("Location: " + EcuLocation);
            sb.AppendLine("Manufacturer: " + EcuManufacturerName);
            sb.AppendLine("Part number: " + EcuPartNumber);
            sb.AppendLine("Serial number: " + EcuSerialNumber);
            sb.AppendLine("Type: " + EcuType);

            return sb.ToString();
        }
    }
}
