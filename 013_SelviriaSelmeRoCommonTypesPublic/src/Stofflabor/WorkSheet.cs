/*
 * Stores a work sheet task in the "workSheet" collection under workSheetId, with a null collection
 * id until one is assigned. It holds a Supply object directly rather than a DbRef to it. It also
 * carries destination and contact addresses, due date, priority, assignee, state, mail text and
 * its translation, country and language, tags, attached files, service sheets and attachments.
 */
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.System;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor
{
    public class WorkSheet : GeneralHeader
    {
        public int? workSheetId { get; set; }
        public Supply supply { get; set; }
        public Address destinationAddress { get; set; }
        /// <summary>
        /// dueDate goes through ESDateTimeConverter.
        /// </summary>
        [JsonConverter(typeof(ESDateTimeConverter))]
        public DateTime? dueDate { get; set; }
        public string priority { get; set; }
        public string assignee { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string state { get; set; }
        public string mailText { get; set; }
        public string translatedMailText { get; set; }
        public string country { get; set; }
        public string language { get; set; }
        public string contactVia { get; set; }
        public List<string> tags { get; set; }
        /// <summary>
        /// attachedFiles holds FileStore entries while attachments holds DbRef references; the two
        /// lists are filled independently.
        /// </summary>
        public List<FileStore> attachedFiles { get; set; }
        public List<ServiceSheet> serviceSheets { get; set; }

        public List<DbRef> attachments { get; set; }
        public Address contactAddress { get; set; }

        public override string collection
        {
            get
            {
                return "workSheet";
            }
        }

        public override int? collectionId
        {
            get
            {
                return workSheetId;
            }
        }
    }
}
