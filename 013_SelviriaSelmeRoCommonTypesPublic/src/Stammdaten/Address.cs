/*
 * A master-data address record built on GeneralHeader, holding contact details, role flags and
 * references, serialised with Newtonsoft.Json. It reports "address" as its collection and
 * addressId as its collection id, so code working through GeneralHeader can locate it. The role
 * flags are nullable, so an unset flag stays distinct from false.
 */
using System;
using System.Collections.Generic;
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Newtonsoft.Json;

namespace Selviria.SelmeRo.CommonTypes.Public.Stammdaten
{
    public class Address : GeneralHeader
    {
        /// <summary>
        /// Named explicitly in JSON; properties without an attribute use their own names as keys
        /// under Newtonsoft defaults.
        /// </summary>
        [JsonProperty("dataOrigin")]
        public string dataOrigin { get; set; }
        
        public string versions { get; set; }
        
        public int? addressId { get; set; }
        
        public string customerId { get; set; }

        public string type { get; set; }

        public string name { get; set; }
       
        public string firstname { get; set; }

        public string lastname { get; set; }
      
        public string street { get; set; }
       
        public string zipcode { get; set; }
       
        public string city { get; set; }
       
        public string country { get; set; }
   
        public string postbox { get; set; }

        /// <summary>
        /// phone, fax, mobile and email each hold any number of entries and stay null when absent
        /// from the data.
        /// </summary>
        public List<string> phone { get; set; }

        public List<string> fax { get; set; }
        
        public List<string> mobile { get; set; }

        public List<string> email { get; set; }

        public string webUrl { get; set; }

        public bool? isMachineManufacturer { get; set; }

        public bool? isMaterialManufacturer { get; set; }

        public bool? isClient { get; set; }

        public bool? isSupplier { get; set; }

        public bool? client { get; set; }

        public string fileStoreId { get; set; }
        
        public string b7Id { get; set; }

        /// <summary>
        /// Read and written through ESDateTimeConverter rather than default DateTime handling; null
        /// when no value is present.
        /// </summary>
        [JsonConverter(typeof(ESDateTimeConverter))]
        public DateTime? confirmedAt { get; set; }

        public List<string> machineTypes { get; set; }

        public double? area { get; set; }

        public string language { get; set; }
        
        public string contactVia { get; set; }
        
        public override string collection => "address";

        /// <summary>
        /// Null while addressId is unset, e.g. for a record not yet stored.
        /// </summary>
        public override int? collectionId => addressId;
    }
}
