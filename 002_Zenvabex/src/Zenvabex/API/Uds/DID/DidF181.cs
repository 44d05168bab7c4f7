using System;
using System.Text;
using System.Collections.Generic;

namespace Zenvabex.API.Uds.DID
{
    /// <summary>
    /// Application Software Identification
    /// </summary>
    public class DidF181 : IDiagnosticIdentifier
    {
        /// <summary>
        /// The application software identification diagnostic data identifier (DID).
        /// </summary>
        public const UInt16 DATA_IDENTIFIER = 0xF181;
        /// <summary>
        /// The unique identity of the diagnostic identifier.
        /// </summary>
        private const string UID = "ApplicationSoftwareIdentification";

        /// <summary>
        /// The DID.
        /// </summary>
        public UInt16 DID { get { return DATA_IDENTIFIER; } }

        /// <summary>
        /// The modules of an ECU and their software versions.
        /// </summary>
        public List<SoftwareModule> Modules { get; private set; }

        /// <summary>
        /// The unique identity of the diagnostic identifier.
        /// </summary>
        public string Uid { get { return UID; } set { } }

        /// <summary>
        /// Starts with an empty module list so ToString and callers can iterate without a null
        /// check.
        /// </summary>
        public DidF181()
        {
            Modules = new List<SoftwareModule>();
        }

        public override string ToString()
        {
            var sb = new StringBuilder();

            sb.AppendLine("DID: 0x" + DID.ToString("X4"));
            // An empty list still yields the DID header line followed by an explanatory line,
            // never an empty string.
            if (Modules.Count == 0)
                sb.AppendLine("The response contains no module information.");

            for (int i = 0; i < Modules.Count; ++i)
            {
                // Module numbering is one-based for display: index 0 prints as "Module-1".
                sb.AppendLine("Module-" + (i + 1).ToString() + ":");
                sb.Append(Modules[i].ToString());
            }

            return sb.ToString();
        }
    }
}
