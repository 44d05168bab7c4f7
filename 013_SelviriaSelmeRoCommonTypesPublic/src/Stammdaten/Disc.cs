/*
 * A master-data record for a spreader disc, built on GeneralHeader. It holds names, type and order
 * number, min and max ranges on two axes, paddle sizes, colour and coating, its manufacturer
 * Address, identical discs and two lists of working widths. Publication time goes through
 * ESDateTimeConverter. It reports "disc" as its collection with discId as id and overrides id
 * itself.
 */
using System;
using System.Collections.Generic;
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiscDependencies;
using Newtonsoft.Json;

namespace Selviria.SelmeRo.CommonTypes.Public.Stammdaten
{
    public class Disc : GeneralHeader
    {
        [JsonProperty("discId")]
        public int? discId { get; set; }

        [JsonProperty("name")]
        public string name { get; set; }

        [JsonProperty("publicName")]
        public string publicName { get; set; }

        [JsonProperty("type")]
        public string type { get; set; }

        [JsonProperty("orderNumber")]
        public string orderNumber { get; set; }

        /// <summary>
        /// longMin/longMax and shortMin/shortMax are separate values; nothing here checks that a
        /// min lies below its max.
        /// </summary>
        [JsonProperty("longMax")]
        public double? longMax { get; set; }

        [JsonProperty("longMin")]
        public double? longMin { get; set; }

        [JsonProperty("shortMax")]
        public double? shortMax { get; set; }

        [JsonProperty("shortMin")]
        public double? shortMin { get; set; }

        [JsonProperty("color")]
        public string color { get; set; }

        [JsonProperty("coating")]
        public string coating { get; set; }

        [JsonProperty("paddleLong")]
        public double? paddleLong { get; set; }

        [JsonProperty("paddleShort")]
        public double? paddleShort { get; set; }

        [JsonProperty("dataOrigin")]
        public string dataOrigin { get; set; }

        /// <summary>
        /// Has no JsonProperty attribute, so its JSON key is the property name under Newtonsoft
        /// defaults.
        /// </summary>
        public bool? useInDataSheetCreation { get; set; }

        [JsonConverter(typeof(ESDateTimeConverter))]
        public DateTime? publishedAt { get; set; }

        /// <summary>
        /// A full Address object embedded in the disc, not a reference.
        /// </summary>
        [JsonProperty("manufacturer")]
        public Address manufacturer { get; set; }

        [JsonProperty("identicalDiscs")]
        public List<IdenticalDisc> identicalDiscs { get; set; }

        /// <summary>
        /// workingWidths and workingWidthsFoot are independent lists; nothing here keeps them the
        /// same length or converts one into the other.
        /// </summary>
        [JsonProperty("workingWidths")]
        public List<double> workingWidths { get; set; }

        [JsonProperty("workingWidthsFoot")]
        public List<double> workingWidthsFoot { get; set; }


        /// <summary>
        /// Overrides the GeneralHeader id with an auto-property, so the value is stored in this
        /// class's own backing field.
        /// </summary>
        public override string id { get; set; }

        public override string collection => "disc";

        public override int? collectionId => discId;
    }
}
