/*
 * Stores a delivery of material as a GeneralHeader document in the "supply" collection under
 * supplyId. It holds the delivery date, the supplier Address, the transport container, the data
 * origin and the SupplyRow lines, each of which carries its material, amounts and consumptions.
 */
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.MaterialTestDependencies;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor
{
    public class Supply : GeneralHeader
    {
        [JsonConverter(typeof(ESDateTimeConverter))]
        public DateTime? deliveryDate { get; set; }
        public Address supplier { get; set; }
        public int? supplyId { get; set; }
        public List<SupplyRow> supplyRows { get; set; }
        public string transportContainer { get; set; }
        public string dataOrigin { get; set; }

        public override string collection
        {
            get
            {
                return "supply";
            }
        }

        /// <summary>
        /// Returns supplyId, so it is null until an id is assigned; SpreadTest also stores a
        /// supplyId.
        /// </summary>
        public override int? collectionId
        {
            get
            {
                return supplyId;
            }
        }
    }
}
