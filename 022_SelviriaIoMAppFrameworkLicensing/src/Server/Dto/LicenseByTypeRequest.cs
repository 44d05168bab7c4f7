/*
 * Request body for a license-by-type lookup: the machine number is always written as
 * machinenumber, and the optional terminal code as terminalcode.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Selviria.IoM.AppFramework.Licensing.Server.Dto
{
    [ExcludeFromCodeCoverage]
    internal sealed class LicenseByTypeRequest
    {
        public LicenseByTypeRequest(string machineNumber, string? terminalCode = null)
        {
            MachineNumber = machineNumber;
            TerminalCode = terminalCode;
        }

        [JsonProperty("machinenumber")]
        public string MachineNumber { get; }

        /// <summary>
        /// Dropped from the JSON when null, so a caller without a terminal sends only the machine
        /// number.
        /// </summary>
        [JsonProperty("terminalcode", NullValueHandling = NullValueHandling.Ignore)]
        public string? TerminalCode { get; }
    }
}
