/*
 * Immutable JSON object with two sync marker strings and lists of machine types and countries. All
 * values are set once in the constructor and serialized under the camelCase names given by the
 * JsonProperty attributes.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SpreaderToolbox.Synchronization.Dtos
{
    public class UpdateCheckDto
    {
        public UpdateCheckDto(string lastSync, string lastBasicSync, IReadOnlyList<string> machineTypes, IReadOnlyList<string> countries)
        {
            LastSync = lastSync;
            LastBasicSync = lastBasicSync;
            MachineTypes = machineTypes;
            Countries = countries;
        }
        
        [JsonProperty("lastSync")]
        public string LastSync { get; }
        
        [JsonProperty("lastBasicSync")]
        public string LastBasicSync { get; }

        [JsonProperty("machineTypes")]
        public IReadOnlyList<string> MachineTypes { get; }
        
        [JsonProperty("countries")]
        public IReadOnlyList<string> Countries { get; }
    }
}
