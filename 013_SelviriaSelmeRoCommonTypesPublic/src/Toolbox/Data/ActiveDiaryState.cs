using System;
using Newtonsoft.Json;
using Selviria.SelmeRo.CommonTypes.Public.Toolbox.Enums;

namespace Selviria.SelmeRo.CommonTypes.Public.Toolbox.Data
{
    /// <summary>
    /// The diary a machine has activated, as the API reports it for a machine number.
    /// </summary>
    public class ActiveDiaryState
    {
        [JsonProperty("machineNumber")]
        public string MachineNumber { get; set; }

        [JsonProperty("diaryId")]
        public string DiaryId { get; set; }

        [JsonProperty("diaryState")]
        public DiaryState DiaryState { get; set; }

        [JsonProperty("activatedAt")]
        public DateTimeOffset ActivatedAt { get; set; }
    }
}
