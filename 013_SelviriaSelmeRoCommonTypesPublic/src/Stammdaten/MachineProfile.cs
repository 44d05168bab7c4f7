/*
 * Describes a machine profile: a spreader, speed and working-width lists, web, country and
 * publishing options, and an image reference, mapped to JSON by Newtonsoft and to BSON by MongoDB
 * attributes. It reports "machineProfile" as its GeneralHeader collection and machineProfileId as
 * its id. Two profiles are equal when id, machineProfileId and the spreader's machineType all
 * match.
 */
using System;
using System.Collections.Generic;
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;

namespace Selviria.SelmeRo.CommonTypes.Public.Stammdaten
{
    public class MachineProfile : GeneralHeader
    {
        public int? machineProfileId { get; set; }
        [JsonProperty("spreader")]
        public Spreader spreader { get; set; }
        [JsonProperty("speeds")]
        public List<double> speeds { get; set; }
        /// <summary>
        /// Bound to the JSON key workWidth. The separate workingWidths list below has no attribute
        /// and is serialized under its own name.
        /// </summary>
        [JsonProperty("workWidth")]
        public List<double> workingWidth { get; set; }
        public List<double> workingWidths { get; set; }
        [JsonProperty("description")]
        public string description { get; set; }
        public bool? useForWeb { get; set; }
        public List<string> countriesInclude { get; set; }
        public List<string> countriesExclude { get; set; }
        public bool? useForSpreadTable { get; set; }
        public bool? useForWorkSheet { get; set; }
        public string imageId { get; set; }
        public bool? published { get; set; }
        public string discGroup { get; set; }
        public string unitType { get; set; }
        public string publicName { get; set; }
        /// <summary> Definiert, ob der maximale Wurfbereich berechnet und genutzt werden soll </summary>
        [JsonProperty("useMaxWorkingWidth")]
        [BsonElement("useMaxWorkingWidth")]
        public bool UseMaxWorkingWidth { get; set; }

        public override string collection => "machineProfile";
        /// <summary>
        /// Null when machineProfileId is unset.
        /// </summary>
        public override int? collectionId => machineProfileId;

        public override bool Equals(object obj)
        {
            // An object of another type casts to null, which the private overload rejects, so the
            // comparison returns false.
            return this.Equals(obj as MachineProfile);
        }
        public override int GetHashCode()
        {
            // Hashes id alone, so profiles that are equal always share a hash code.
            return id.GetHashCode();
        }
        /// <summary>
        /// A missing spreader or machine type matches only another missing one, as a null
        /// machineProfileId matches only another null.
        /// </summary>
        private bool Equals(MachineProfile machineProfile)
        {
            return machineProfile != null
                && machineProfile.id.Equals(this.id)
                && machineProfile.machineProfileId == this.machineProfileId
                && string.Equals(machineProfile.spreader?.machineType, this.spreader?.machineType);
        }
    }
}
