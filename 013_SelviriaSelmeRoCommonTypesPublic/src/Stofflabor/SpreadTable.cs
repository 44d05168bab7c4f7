/*
 * Stores a spread table as a GeneralHeader document by naming its collection "spreadTable" and
 * using spreadTableId as its collection id. It also holds filter elements, booklet information, a
 * public publication time, the name, country and machine types, and an autoCreate flag.
 */
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor
{
    public class SpreadTable: GeneralHeader
    {
        public int? spreadTableId { get; set; }
        public List<AppFilterElement> appFilterElements { get; set; }
        public List<BookletInformation> bookletInformation { get; set; }
        /// <summary>
        /// publishedPublic goes through ESDateTimeConverter and is null when unset.
        /// </summary>
        [JsonConverter(typeof(ESDateTimeConverter))]
        public DateTime? publishedPublic { get; set; }
        public string name { get; set; }
        public string country { get; set; }
        public string settingsMachineType { get; set; }
        public string machineType { get; set; }
        public bool? autoCreate { get; set; }

        public override string collection
        {
            get
            {
                return "spreadTable";
            }
        }

        /// <summary>
        /// Returns null while spreadTableId is unset, so the collection id exists only once an id
        /// is assigned.
        /// </summary>
        public override int? collectionId
        {
            get
            {
                return spreadTableId;
            }
        }
    }
}
