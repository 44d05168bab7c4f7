/*
 * Immutable JSON object that pairs one flag for the basic data with a list of per-machine-type
 * update states. Both are set once through the constructor and serialized under camelCase names.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SpreaderToolbox.Synchronization.Dtos
{
    public class UpdateCheckResponseDto
    {
        public UpdateCheckResponseDto(bool basicUpdateState, IReadOnlyList<MachineTypeUpdateStateDto> machineTypeUpdateStates) {
            BasicUpdateState = basicUpdateState;
            MachineTypeUpdateStates = machineTypeUpdateStates;
        }

        [JsonProperty("basicUpdateState")]
        public bool BasicUpdateState { get; }
        
        [JsonProperty("machineTypeUpdateStates")]
        public IReadOnlyList<MachineTypeUpdateStateDto> MachineTypeUpdateStates { get; }
    }
}
