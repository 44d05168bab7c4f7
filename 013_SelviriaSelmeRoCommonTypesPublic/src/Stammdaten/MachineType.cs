using System;
using System.Collections.Generic;
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Newtonsoft.Json;

namespace Selviria.SelmeRo.CommonTypes.Public.Stammdaten
{
    /// <summary>
    /// Stored in the "machineType" collection with machineTypeId as its collection key.
    /// </summary>
    public class MachineType : GeneralHeader
    {
        public int? machineTypeId { get; set; }
        /// <summary> Sheet1, Sheet2, ProDos, IntelliSpread, Prolink, Ambassador, AllrounderTakt, etc. </summary>
        [JsonProperty("dataOrigin")]
        public string dataOrigin { get; set; }
        /// <summary> Beschreibung der Maschine </summary>
        [JsonProperty("description")]
        public string description { get; set; }
        /// <summary> Bild der Streutabelle </summary>
        public string imageIdSpreadTable { get; set; }
        /// <summary> Bild des Arbeitszettels </summary>
        public string imageIdWeb { get; set; }
        public string imageIdApp { get; set; }
        /// <summary> In der Streutabelle angzeigt </summary>
        [JsonProperty("streuTabelle")]
        public bool? streuTabelle { get; set; }
        /// <summary> Pneumatik, Schleuder, Seilzug, Standard </summary>
        [JsonProperty("type")]
        public string type { get; set; }
        /// <summary> Auf der Webseite anzeigen </summary>
        [JsonProperty("web")]
        public bool? web { get; set; }
        /// <summary> Liste der immer zugelassenen Schleuderscheiben </summary>
        [JsonProperty("discTypes")]
        public List<string> discTypes { get; set; }
        /// <summary>
        /// Whole numbers here, unlike the double working widths on a machine profile.
        /// </summary>
        [JsonProperty("workingWidths")]
        public List<int> workingWidths { get; set; }
        /// <summary> Liste der Kundenanforderungen und Anzeigeoptionen der Arbeitsdaten web, app und streuTable </summary>
        [JsonProperty("machineFeatures")]
        public List<string> machineFeatures { get; set; }
        /// <summary> (Nicht verwendet) Zur Auswahl der Javafunktion im Strouwebrechner </summary>
        [JsonProperty("calFunction")]
        public string calFunction { get; set; }
        /// <summary> Liste der Dateien Einstellungen ControlCenter </summary>
        public string settingsMachineType { get; set; }
        public MachineConfiguration defaultConfiguration { get; set; }
        public MachineConfiguration editConfiguration { get; set; }
        public bool? useInDataSheetCreation { get; set; }
        /// <summary>
        /// Legt die Reihenfolge fest, wie die eine Maschinentype auf der Webseite angezeigt wird.
        /// <br> Keine Angabe bedeutet, es wird ganz hinten angzeigt. </br>
        /// </summary>
        public double? customerDisplayRank { get; set; }

        public override string collection => "machineType";
        public override int? collectionId => machineTypeId;

        /// <summary>
        /// Any object that is not a MachineType, including null, compares unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return this.Equals(obj as MachineType);
        }
        /// <summary>
        /// Hashes only id. Equals also requires equal id, so equal types always share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return id.GetHashCode();
        }
        /// <summary>
        /// Identity is id plus machineTypeId only. Descriptions, images, flags and configurations
        /// are ignored, so edited copies of one type still compare equal. Two null machineTypeIds
        /// count as matching.
        /// </summary>
        private bool Equals(MachineType machineType)
        {
            return machineType != null
                && machineType.id.Equals(this.id)
                && machineType.machineTypeId == this.machineTypeId;
        }
    }
}
