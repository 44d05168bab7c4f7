/*
 * Request body naming a single machine, serialized by Newtonsoft.Json with its number under the
 * lowercase key machinenumber.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Selviria.IoM.AppFramework.Licensing.Server.Dto
{
    [ExcludeFromCodeCoverage]
    internal sealed class AllLicensesForMachineRequest
    {
        public AllLicensesForMachineRequest(string machineNumber)
        {
            MachineNumber = machineNumber;
        }

        [JsonProperty("machinenumber")]
        public string MachineNumber { get; }
    }
}
