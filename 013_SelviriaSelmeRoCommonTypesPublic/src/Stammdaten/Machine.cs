/*
 * A master-data record for a spreading machine, built on GeneralHeader, with tare weight, three
 * distances, a drop-point range, serial number, type, manufacturer and disc types. Its
 * MachineConfiguration holds nullable feature flags, a description, a terminal type and the full
 * Disc objects fitted. The record reports "machine" as its collection.
 */
using System.Collections.Generic;
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Newtonsoft.Json;

namespace Selviria.SelmeRo.CommonTypes.Public.Stammdaten
{
    public class Machine : GeneralHeader
    {
        [JsonProperty("machineId")]
        public int? machineId { get; set; }

        [JsonProperty("name")]
        public string name { get; set; }

        /// <summary>
        /// Nullable like every numeric here, so a missing value stays null rather than reading as
        /// 0.
        /// </summary>
        [JsonProperty("tareWeight")]
        public double? tareWeight { get; set; }

        [JsonProperty("distanceA")]
        public double? distanceA { get; set; }

        [JsonProperty("distanceB")]
        public double? distanceB { get; set; }

        [JsonProperty("distanceC")]
        public double? distanceC { get; set; }

        /// <summary>
        /// minDropPoint and maxDropPoint form a range, but nothing here enforces min not exceeding
        /// max; both lack JsonProperty and use their own names as keys.
        /// </summary>
        public double? minDropPoint { get; set; }

        public double? maxDropPoint { get; set; }

        [JsonProperty("dataOrigin")]
        public string dataOrigin { get; set; }

        public string serialNo { get; set; }

        /// <summary>
        /// Serialised inline as a nested object, so a machine's JSON carries its whole
        /// configuration including embedded discs.
        /// </summary>
        public MachineConfiguration configuration { get; set; }

        public string machineType { get; set; }

        /// <summary>
        /// A full Address embedded here, as with Disc and Material.
        /// </summary>
        [JsonProperty("manufacturer")]
        public Address manufacturer { get; set; }
        
        /// <summary>
        /// Type names as strings; nothing here ties them to the Disc objects in
        /// configuration.discs.
        /// </summary>
        [JsonProperty("discTypes")]
        public List<string> discTypes { get; set; }

        public override string collection => "machine";

        /// <summary>
        /// Exposes machineId as the key.
        /// </summary>
        public override int? collectionId => machineId;
    }

    /// <summary>
    /// Feature flags are nullable, so null marks a flag missing from the data and stays distinct
    /// from an explicit false.
    /// </summary>
    public class MachineConfiguration
    {
        [JsonProperty("hydro")]
        public bool? hydro { get; set; }

        [JsonProperty("limiter")]
        public bool? limiter { get; set; }

        /// <summary>
        /// autoTs and flowControl lack JsonProperty but serialise under the same property names by
        /// default.
        /// </summary>
        public bool? autoTs { get; set; }

        [JsonProperty("borderSpreadDisc")]
        public bool? borderSpreadDisc { get; set; }

        [JsonProperty("bedSpreadDeflector")]
        public bool? bedSpreadDeflector { get; set; }

        [JsonProperty("borderSpreadDeflector")]
        public bool? borderSpreadDeflector { get; set; }

        [JsonProperty("argusTwin")]
        public bool? argusTwin { get; set; }

        [JsonProperty("windControl")]
        public bool? windControl { get; set; }

        [JsonProperty("argusXt")]
        public bool? argusXt { get; set; }

        [JsonProperty("weighCellSpreader")]
        public bool? weighCellSpreader { get; set; }

        public bool? flowControl { get; set; }

        [JsonProperty("bluetooth")]
        public bool? bluetooth { get; set; }

        [JsonProperty("sectionControl")]
        public bool? sectionControl { get; set; }

        /// <summary>
        /// Each Disc is embedded whole, with its own manufacturer Address and identical discs, so a
        /// serialised machine can nest several levels deep.
        /// </summary>
        [JsonProperty("discs")]
        public List<Disc> discs { get; set; }

        [JsonProperty("description")]
        public string description { get; set; }

        [JsonProperty("electronicSliderControl")]
        public bool? electronicSliderControl { get; set; }

        [JsonProperty("zaSpreader")]
        public bool? zaSpreader { get; set; }

        [JsonProperty("dropPoint")]
        public bool? dropPoint { get; set; }

        /// <summary>
        /// Unlike the surrounding flags this is free text, so any check on it compares strings.
        /// </summary>
        [JsonProperty("calFunction")]
        public string calFunction { get; set; }

        [JsonProperty("zgbBeltFloorDosage")]
        public bool? zgbBeltFloorDosage { get; set; }

        [JsonProperty("mergedSliderControl")]
        public bool? mergedSliderControl { get; set; }
        
        /// <summary>
        /// No JsonProperty attribute; its key is the property name.
        /// </summary>
        public string terminalType { get; set; }
    }
}
