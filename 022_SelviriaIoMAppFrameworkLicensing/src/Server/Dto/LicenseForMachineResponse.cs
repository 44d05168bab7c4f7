/*
 * Flattened view of one machine license from the gateway, keeping the resource's type and id
 * beside its status attributes.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Selviria.IoM.AppFramework.Licensing.Server.Dto
{
    [ExcludeFromCodeCoverage]
    internal sealed class LicenseForMachineResponse
    {
        public LicenseForMachineResponse(string id, string type, LicenseStatusResponse attributes)
        {
            Id = id;
            Type = type;

            Attributes = attributes;
        }

        /// <summary>
        /// Copies Id, Type and Attributes from a deserialized resource; GetAllLicensesForMachine
        /// builds one of these per returned item.
        /// </summary>
        public LicenseForMachineResponse(Resource<LicenseStatusResponse> resource) : this(resource.Id, resource.Type, resource.Attributes) { }

        public string Id { get; }

        public string Type { get; }

        public LicenseStatusResponse Attributes { get; }
    }
}
